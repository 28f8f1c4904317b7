// A small replacement of the maker's CommonUtils library.
namespace CommonUtils.OsDebugLog
{
    public enum LogLevel
    {
        DEBUG,
        INFO,
        ERROR
    }
}
