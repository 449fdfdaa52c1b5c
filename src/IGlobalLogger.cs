namespace Utilities
{
    /// <summary>
    /// Handed in by the caller of the library.
    /// </summary>
    public interface IGlobalLogger
    {
        string ErrorDataPath { get; }

        void Log(LogType type, int thread, string status, string message);
        void GlobalLog(LogType type, string status, string message);
    }
}
