/*
 * Severity levels passed to the loggers' Log methods.
 */
namespace Utilities
{
    public enum LogType
    {
        Info,
        Warning,
        Error
    }
}
