/*
 * Logging contract taking a type, a status and a message, plus an error data path.
 */
namespace Utilities
{
    public interface IThreadLogger
    {
        string ErrorDataPath { get; }

        void Log(LogType type, string status, string message);
    }
}
