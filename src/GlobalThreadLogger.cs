/*
 * Adapts a global logger to the per-thread logger interface by forwarding every entry to GlobalLog
 * and exposing the global logger's error data path.
 */
namespace Utilities
{
    public class GlobalThreadLogger : IThreadLogger
    {
        public readonly IGlobalLogger GlobalLogger;

        public string ErrorDataPath => GlobalLogger.ErrorDataPath;

        public GlobalThreadLogger(IGlobalLogger globalLogger)
        {
            this.GlobalLogger = globalLogger;
        }

        public void Log(LogType type, string status, string message) => GlobalLogger.GlobalLog(type, status, message);
    }
}
