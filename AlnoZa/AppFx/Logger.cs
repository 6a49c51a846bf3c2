/*
 * Appends timestamped log lines to one shared file, filtering them by a minimum level that is
 * re-read from the registry at most every two seconds. Any number of Logger instances can exist,
 * and each one carries only its own name. The level cache and the file lock are static, so every
 * instance shares the same threshold and writes are serialized. A call such as Info goes to Write,
 * which drops the line when it ranks below MinLevel, then formats it and appends it under the
 * lock.
 */
using System;
using System.IO;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// Writes the program's log lines to one file in the program's data folder
    /// (FileUtils.DataFolder), each line with its time, level and the writer's name.
    /// </summary>
    public class Logger : ILogWriter
    {
        /// <summary>
        /// The declaration order is the ranking used by every comparison here: Trace is lowest, and
        /// Off is above Error so it filters out everything.
        /// </summary>
        public enum Level { Trace, Debug, Info, Warning, Error, Off }

        /// <summary>
        /// Static so that appends from every Logger instance in the process are serialized on one
        /// file.
        /// </summary>
        private static readonly object fileLock = new object();
        private readonly string name;

        private static Level minLevel;
        /// <summary>
        /// Starts at MinValue so the first read of MinLevel always goes to the registry.
        /// </summary>
        private static DateTime minLevelRead = DateTime.MinValue;

        /// <summary>
        /// The lowest level written. It follows the options' log level in the registry (0 = off,
        /// 1 = errors ... 5 = trace; 5 when unset), read again at most every two seconds.
        /// </summary>
        public static Level MinLevel
        {
            get
            {
                if ((DateTime.Now - minLevelRead).TotalSeconds > 2)
                {
                    int level = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + AppFxApi.Defs.PN.Logger, AppFxApi.Defs.PN.LogLevel.ToString(), 5);
                    // Maps the registry value by inverting it. 1 gives (Level)4, which is Error. 3
                    // gives Info, 5 gives Trace, and anything above 5 also clamps to Trace. A
                    // value of 0 or below gives Off.
                    minLevel = level <= 0 ? Level.Off : (Level)Math.Max(0, 5 - level);
                    minLevelRead = DateTime.Now;
                }
                return minLevel;
            }
        }

        public static string LogFilePath
        {
            get { return Path.Combine(FileUtils.DataFolder, "log.txt"); }
        }

        private Logger(string name)
        {
            this.name = name;
        }

        public static ILogWriter GetLogger(string name)
        {
            return new Logger(name);
        }

        public static ILogWriter GetLogWriter(string name)
        {
            return GetLogger(name);
        }

        public bool IsTraceEnabled { get { return MinLevel <= Level.Trace; } }
        public bool IsDebugEnabled { get { return MinLevel <= Level.Debug; } }
        public bool IsInfoEnabled { get { return MinLevel <= Level.Info; } }
        public bool IsWarningEnabled { get { return MinLevel <= Level.Warning; } }
        public bool IsErrorEnabled { get { return MinLevel <= Level.Error; } }

        public void Trace(string message) { Write(Level.Trace, message); }
        public void Debug(string message) { Write(Level.Debug, message); }
        public void Info(string message) { Write(Level.Info, message); }
        public void Warning(string message) { Write(Level.Warning, message); }
        public void Error(string message) { Write(Level.Error, message); }

        private void Write(Level level, string message)
        {
            // Off is never passed in here, so when MinLevel is Off every level falls below it and
            // nothing is written.
            if (level < MinLevel)
            {
                return;
            }
            // Builds a line such as "2024-01-02 13:45:06.789 Warning [Net] text" plus a newline,
            // taking the time before the lock is taken.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}{4}", DateTime.Now, level, name, message, Environment.NewLine);
            lock (fileLock)
            {
                try
                {
                    // Recreates the data folder on every write, so logging continues even if the
                    // folder was deleted.
                    Directory.CreateDirectory(FileUtils.DataFolder);
                    // An IOException from either call is dropped, so a failed write loses that
                    // line without reaching the caller.
                    File.AppendAllText(LogFilePath, line);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
