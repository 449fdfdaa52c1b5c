/*
 * Checks the logging shorthands and GlobalThreadLogger against a recording logger that turns every
 * call into a line of text, printing a null status as "null".
 */
using System.Collections.Generic;
using Xunit;

namespace Utilities.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// Records each call in order, so the assertions can show which method each shorthand
        /// reached and with which arguments.
        /// </summary>
        private class RecordingLogger : IGlobalLogger
        {
            public readonly List<string> Calls = new List<string>();

            public string ErrorDataPath => "errors";

            public void Log(LogType type, int thread, string status, string message) =>
                Calls.Add($"Log {type} {thread} {status ?? "null"} {message}");

            public void GlobalLog(LogType type, string status, string message) =>
                Calls.Add($"GlobalLog {type} {status ?? "null"} {message}");
        }

        [Fact]
        public void ShorthandsPassNullStatusOrMessageAsStatus()
        {
            var logger = new RecordingLogger();

            // With no flag, the status is null.
            logger.Log(LogType.Info, 3, "a");
            // A true flag passes the message as the status as well; a false flag passes null.
            logger.Log(LogType.Warning, 4, "b", true);
            logger.Log(LogType.Error, 5, "c", false);
            logger.GlobalLog(LogType.Info, "d", true);
            logger.GlobalLog(LogType.Error, "e", false);

            Assert.Equal(new[]
            {
                "Log Info 3 null a",
                "Log Warning 4 b b",
                "Log Error 5 null c",
                "GlobalLog Info d d",
                "GlobalLog Error null e",
            }, logger.Calls);
        }

        [Fact]
        public void GlobalThreadLoggerRoutesEntriesToGlobalLog()
        {
            var global = new RecordingLogger();
            // Forwards each entry to GlobalLog without a thread number and reports the wrapped
            // logger's ErrorDataPath.
            IThreadLogger logger = new GlobalThreadLogger(global);

            logger.Log(LogType.Warning, "saving", "disk full");
            logger.Log(LogType.Info, "done");

            Assert.Equal(new[] { "GlobalLog Warning saving disk full", "GlobalLog Info null done" }, global.Calls);
            Assert.Equal("errors", logger.ErrorDataPath);
        }
    }
}
