// A small replacement of the maker's CommonUtils library.
using System;

namespace CommonUtils.OsDebugLog
{
    public interface ILogger
    {
        void Log(LogLevel level, string message);
        void Log(LogLevel level, Exception exception);
    }
}
