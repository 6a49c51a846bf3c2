/*
 * Collects the process's command-line arguments into a static dictionary of switch names and their
 * values, then exposes each supported switch through a read-only static property. ReadCmdArgs must
 * run first. Until it does, the dictionary is empty, so the flags read false, AutoDownload reads
 * true, the indexes read 0, OutputDir is empty and the URL strings are null.
 */
using System;
using System.Collections.Generic;

namespace FreeAllDownload
{
    public class CommandLineHelper
    {
        /// <summary>
        /// Returns false when nothing follows the executable path in args[0]; otherwise it returns
        /// true, even if no token began with the prefix.
        /// </summary>
        public static bool ReadCmdArgs()
        {
            string[] args = Environment.GetCommandLineArgs();

            if ( args.Length <= 1 ) return false;

            int i = 1;
            while ( i < args.Length )
            {
                string valName = args[i];

                // Only a prefixed token opens a switch. A stray token, or a repeat of a switch
                // already stored, is stepped over one token at a time, so the first occurrence
                // wins and the repeat's values are dropped; this also keeps Add from throwing on a
                // second call.
                if ( !valName.StartsWith( CmdLineKey.Prefix ) || s_args.ContainsKey( valName ) )
                {
                    i++;
                    continue;
                }

                string valData = "";

                // Gathers every following token up to the next prefixed one, each followed by the
                // separator; e.g. tokens a and b after a switch build a + sep + b + sep.
                while ( ++i < args.Length && !args[i].StartsWith( CmdLineKey.Prefix ) )
                {
                    valData = valData + args[i] + CmdLineKey.Separator;
                }

                // Only trailing space characters are removed; a switch with nothing after it
                // stores an empty string, which still counts as present for the flag properties.
                valData = valData.TrimEnd( new char[] { ' ' } );

                s_args.Add( valName, valData );
            }

            return true;
        }

        public static bool Exit
        {
            get { return s_args.ContainsKey( CmdLineKey.Exit ); }
        }

        public static bool RemoveUrlAfterProcessing
        {
            get
            {
                return s_args.ContainsKey( CmdLineKey.RemoveUrlAfterSave ) ||
                    s_args.ContainsKey( CmdLineKey.RemoveUrlAfterSaveOldStyle );
            }
        }

        public static string OutputDir
        {
            get
            {
                string tmpLoc;
                if ( s_args.TryGetValue( CmdLineKey.LocationToSave, out tmpLoc ) )
                    {
                        if ( !String.IsNullOrEmpty( tmpLoc ) )
                        {
                            // A doubled quote collapses to one, e.g. C:\a""b becomes C:\a"b; a
                            // missing or empty value falls through to an empty string.
                            return tmpLoc.Replace( "\"\"", "\"" );
                        }
                    }
                    return "";
            }
        }

        /// <summary>
        /// A missing switch, or a value int.TryParse rejects, gives 0 because TryParse leaves idx
        /// at 0 on failure.
        /// </summary>
        public static int PresetDIndex
        {
            get
            {
                string str;
                int idx = 0;
                if ( s_args.TryGetValue( CmdLineKey.PresetD, out str ) )
                {
                    int.TryParse( str, out idx ); // no error check
                }
                return idx;
            }
        }

        /// <summary>
        /// Same rule as PresetDIndex: absent or non-numeric gives 0.
        /// </summary>
        public static int PresetCIndex
        {
            get
            {
                string str;
                int idx = 0;
                if ( s_args.TryGetValue( CmdLineKey.PresetC, out str ) )
                {
                    int.TryParse( str, out idx ); // no error check
                }
                return idx;
            }
        }

        public static string Urls
        {
            get
            {
                string val = "";
                // When the switch is absent, TryGetValue resets val to null, so this returns null
                // rather than the empty string it started with.
                s_args.TryGetValue( CmdLineKey.Url, out val ); // no error check
                return val;
            }
        }

        public static string UrlsFilePath
        {
            get
            {
                string val = "";
                // Also null when the switch is absent.
                s_args.TryGetValue( CmdLineKey.UrlFile, out val ); // no error check
                return val;
            }
        }

        public static bool AutoDownload
        {
            // Downloading stays on unless the no-download switch appears, whatever value follows
            // it.
            get { return !s_args.ContainsKey( CmdLineKey.NoDownload ); }
        }

        public static bool Fast
        {
            get { return s_args.ContainsKey( CmdLineKey.Fast ); }
        }
        static CommandLineHelper()
        {
            s_args = new Dictionary<string, string>();
        }

        static IDictionary<string, string> s_args;
    }
}
