/*
 * Convenience overloads that fill the status argument with null when no status is wanted, or with
 * the message itself when setMessageAsStatus is true, and then call the logger's full Log or
 * GlobalLog method.
 */
namespace Utilities
{
    public static class Logger
    {
        public static void Log(this IGlobalLogger logger, LogType type, int thread, string message)
        {
            logger.Log(type, thread, null, message);
        }
        public static void GlobalLog(this IGlobalLogger logger, LogType type, string message, bool setMessageAsStatus)
        {
            logger.GlobalLog(type, setMessageAsStatus ? message : null, message);
        }
        public static void Log(this IThreadLogger logger, LogType type, string message)
        {
            logger.Log(type, null, message);
        }
        public static void Log(this IGlobalLogger logger, LogType type, int thread, string message, bool setMessageAsStatus)
        {
            logger.Log(type, thread, setMessageAsStatus ? message : null, message);
        }
    }
}
