/*
 * Each test runs this assembly as a child under mono and compares the one line it prints with an
 * expected string, so the field order in Main and in every expected string must stay the same.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// ReadCmdArgs reads the process's own command line, so each case runs in a child process
    /// (the test assembly's own entry, under Mono) that prints what CommandLineHelper read.
    /// </summary>
    public class CommandLineTests
    {
        public static int Main(string[] args)
        {
            bool read = CommandLineHelper.ReadCmdArgs();
            // The printed fields are the read flag, Urls, OutputDir, AutoDownload, Exit and
            // PresetCIndex; a null Urls prints as <null>, so it stays distinct from an empty one.
            Console.WriteLine(string.Join("|", read, CommandLineHelper.Urls ?? "<null>", CommandLineHelper.OutputDir,
                CommandLineHelper.AutoDownload, CommandLineHelper.Exit, CommandLineHelper.PresetCIndex));
            return 0;
        }

        private static string Run(params string[] args)
        {
            // CodeBase is a URI, so LocalPath gives a file path; that path is quoted, but the
            // arguments are joined with single spaces, so an argument containing a space reaches
            // the child as several words.
            string self = new Uri(typeof(CommandLineTests).Assembly.CodeBase).LocalPath;
            var start = new ProcessStartInfo("mono", "\"" + self + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process p = Process.Start(start))
            {
                // Stderr is appended after stdout, so any error text from the child ends up in the
                // compared string and fails the assertion.
                string output = p.StandardOutput.ReadToEnd().Trim() + p.StandardError.ReadToEnd().Trim();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void KeysTakeTheWordsUpToTheNextKey()
        {
            Assert.Equal("True|http://a/b c|/tmp/out|False|True|2",
                Run("-url", "http://a/b", "c", "-output", "/tmp/out", "-nodownload", "-exit", "-presetc", "2"));
        }

        [Fact]
        public void RepeatedKeyKeepsItsFirstValue()
        {
            Assert.Equal("True|first|/x|True|False|0", Run("-url", "first", "-output", "/x", "-url", "second"));
        }

        [Fact]
        public void NoArgumentsReadsNothing()
        {
            // With no arguments, Urls stays null, OutputDir is empty and AutoDownload defaults to
            // True.
            Assert.Equal("False|<null>||True|False|0", Run());
        }
    }
}
