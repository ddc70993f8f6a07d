using System;
using System.IO;
using WelteZa.Common.Services;

namespace WelteZa.Logger
{
    /// <summary>
    /// Writes the log lines of every logger to one file a day in the logs folder of the data folder.
    /// </summary>
    public static class LogFactory
    {
        private const string LogsFolderName = "logs";
        private static readonly object SyncRoot = new object();
        private static StreamWriter? writer;
        private static DateTime writerDate;

        public static ILog GetLogger<T>() => GetLogger(typeof(T));

        public static ILog GetLogger(Type type) => new Log(type.Name);

        /// <summary>
        /// The folder the current log files are in, or an empty string where it can't be had.
        /// </summary>
        public static string TryGetCurrentLogsPath()
        {
            try
            {
                var path = FileServiceManager.Default.GetFilePath(LogsFolderName);
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the buffered lines and lets go of the file, so that it can be copied; the next
        /// line opens it again.
        /// </summary>
        public static void Flush()
        {
            lock (SyncRoot)
            {
                writer?.Dispose();
                writer = null;
            }
        }

        public static void Shutdown() => Flush();

        internal static void Write(string level, string name, string message)
        {
            var now = DateTime.Now;
            var line = $"{now:yyyy-MM-dd HH:mm:ss.fff} {level,-5} {name} - {message}";
            lock (SyncRoot)
            {
                try
                {
                    if (writer == null || writerDate != now.Date)
                    {
                        var logsPath = TryGetCurrentLogsPath();
                        if (logsPath == string.Empty)
                        {
                            return;
                        }

                        writer?.Dispose();
                        var path = Path.Combine(logsPath, $"WelteZa_{now:yyyyMMdd}.log");
                        writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                        writerDate = now.Date;
                    }

                    writer.WriteLine(line);
                }
                catch (IOException)
                {
                    // A log that can't be written must not break the caller.
                }
            }
        }

        private sealed class Log : ILog
        {
            private readonly string name;

            public Log(string name)
            {
                this.name = name;
            }

            public void Debug(string message) => Write("DEBUG", name, message);

            public void Info(string message) => Write("INFO", name, message);

            public void Error(string message) => Write("ERROR", name, message);
        }
    }
}
