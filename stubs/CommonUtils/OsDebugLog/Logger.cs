// A small replacement of the maker's CommonUtils library.
using System;
using System.IO;

namespace CommonUtils.OsDebugLog
{
    public class Logger : ILogger
    {
        public static Logger Instance { get; } = new Logger();

        private string m_logFilePath;

        public string LogFilePath
        {
            get { return m_logFilePath; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(value)));
                }
                m_logFilePath = value;
            }
        }

        private Logger()
        {
        }

        public void Log(LogLevel level, string message)
        {
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message;
            Console.WriteLine(line);
            if (!string.IsNullOrEmpty(LogFilePath))
            {
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }
        }

        public void Log(LogLevel level, Exception exception)
        {
            Log(level, exception.ToString());
        }
    }
}
