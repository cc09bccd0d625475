// Stand-in for the maker's logging service (DesktopIntegration.Adapter.ILogger / LoggingService):
// one plain text log file per logger name, which rolls over by size and by age.
namespace DesktopIntegration.Adapter
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Writes log entries of one component. Debug entries need DebugloggingEnabled, info (event) entries
    /// need EventLoggingEnabled; errors are always written.
    /// </summary>
    public interface ILogger
    {
        bool DebugloggingEnabled { get; set; }

        bool EventLoggingEnabled { get; set; }

        /// <summary>Size in KB at which the log file rolls over; 0 or less means no limit.</summary>
        int MaxLogSize { get; set; }

        /// <summary>Age at which the log file rolls over: Minute, Hour, Day, Week, Month, Year or Midnight.</summary>
        string MaxLogDuration { get; set; }

        void LogDebug(string method, string message);

        void LogInfo(string method, string message);

        void LogError(string method, string message, params object[] details);
    }

    /// <summary>
    /// Hands out one logger per name. The files lie in the folder LOG_DIR names, else in
    /// LocalApplicationData/DesktopIntegration/Logs.
    /// </summary>
    public static class LoggingService
    {
        private static readonly Dictionary<string, ILogger> loggers = new Dictionary<string, ILogger>();

        public static ILogger GetLogger(Type type, string name)
        {
            lock (loggers)
            {
                ILogger logger;
                if (!loggers.TryGetValue(name, out logger))
                {
                    string folder = Environment.GetEnvironmentVariable("LOG_DIR");
                    if (string.IsNullOrEmpty(folder))
                    {
                        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DesktopIntegration", "Logs");
                    }

                    logger = new FileLogger(Path.Combine(folder, name + ".log"), type.FullName);
                    loggers[name] = logger;
                }

                return logger;
            }
        }
    }

    /// <summary>
    /// ILogger on a text file; the rolled-over file is kept beside it as name.old.log.
    /// </summary>
    internal class FileLogger : ILogger
    {
        private readonly string path;

        private readonly string source;

        // When the current file was begun.
        private DateTime started;

        public FileLogger(string path, string source)
        {
            this.path = path;
            this.source = source;
            this.MaxLogSize = 5120;
            this.MaxLogDuration = "Week";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            this.started = File.Exists(path) ? File.GetCreationTime(path) : DateTime.Now;
        }

        public bool DebugloggingEnabled { get; set; }

        public bool EventLoggingEnabled { get; set; }

        public int MaxLogSize { get; set; }

        public string MaxLogDuration { get; set; }

        public void LogDebug(string method, string message)
        {
            if (this.DebugloggingEnabled)
            {
                this.Write("DEBUG", method, message);
            }
        }

        public void LogInfo(string method, string message)
        {
            if (this.EventLoggingEnabled)
            {
                this.Write("INFO", method, message);
            }
        }

        public void LogError(string method, string message, params object[] details)
        {
            if (details != null && details.Length > 0)
            {
                message += " | " + string.Join(" | ", details);
            }

            this.Write("ERROR", method, message);
        }

        private void Write(string level, string method, string message)
        {
            lock (this)
            {
                if (File.Exists(this.path) && this.IsDue(new FileInfo(this.path).Length))
                {
                    string old = Path.ChangeExtension(this.path, ".old.log");
                    File.Delete(old);
                    File.Move(this.path, old);
                    this.started = DateTime.Now;
                }

                File.AppendAllText(this.path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}.{3}: {4}{5}", DateTime.Now, level, this.source, method, message, Environment.NewLine));
            }
        }

        // True when the file has reached MaxLogSize or outlived MaxLogDuration.
        private bool IsDue(long length)
        {
            if (this.MaxLogSize > 0 && length >= this.MaxLogSize * 1024L)
            {
                return true;
            }

            switch (this.MaxLogDuration)
            {
                case "Minute": return DateTime.Now >= this.started.AddMinutes(1);
                case "Hour": return DateTime.Now >= this.started.AddHours(1);
                case "Day": return DateTime.Now >= this.started.AddDays(1);
                case "Week": return DateTime.Now >= this.started.AddDays(7);
                case "Month": return DateTime.Now >= this.started.AddMonths(1);
                case "Year": return DateTime.Now >= this.started.AddYears(1);
                case "Midnight": return DateTime.Now >= this.started.Date.AddDays(1);
                default: return false;
            }
        }
    }
}
