namespace TorreRio.Core.Services.Logging
{
    /// <summary>
    /// Ordered from the least to the most severe; Info, Warning and Error are the same values under
    /// their other names.
    /// </summary>
    public enum LogLevel
    {
        DEBUG = 0,
        INFO = 1,
        WARNING = 2,
        ERROR = 3,
        FATAL = 4,
        Info = INFO,
        Warning = WARNING,
        Error = ERROR
    }
}
