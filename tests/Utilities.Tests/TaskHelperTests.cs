/*
 * Verifies that failures in background work are written to standard error instead of being lost.
 * The cases are a forgotten faulted task, a failing step in a TaskSequence that still lets later
 * steps run, and LogException with a caller-supplied message. Each test routes Console.Error
 * through a capture helper and searches the text for a unique marker, so output from other tests
 * cannot match by accident.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Utilities.Tests
{
    public class TaskHelperTests
    {
        private static string CaptureStandardError(Action action, string expected)
        {
            var text = new StringWriter();
            // The logging may happen on another thread after action returns, so the writer is
            // wrapped for synchronized access.
            var writer = TextWriter.Synchronized(text);
            var original = Console.Error;
            Console.SetError(writer);
            try
            {
                action();
                string Read() { lock (writer) return text.ToString(); }
                // Polls for up to 2000 ms until the expected text shows up. On a timeout it
                // returns whatever was captured, and the caller's asserts then report the failure.
                SpinWait.SpinUntil(() => Read().Contains(expected), 2000);
                return Read();
            }
            finally
            {
                // Puts the previous stream back even when action throws, so later tests write to
                // their own error output again.
                Console.SetError(original);
            }
        }

        [Fact]
        public void ForgetLogsAFailingTask()
        {
            var marker = Guid.NewGuid().ToString();

            var log = CaptureStandardError(() => Task.FromException(new Exception(marker)).Forget(), marker);

            Assert.Contains("Forgotten task failed.", log);
            Assert.Contains(marker, log);
        }

        [Fact]
        public void TaskSequenceLogsAFailingActionAndRunsTheNextOnes()
        {
            var marker = Guid.NewGuid().ToString();
            var order = "";
            using var done = new ManualResetEventSlim();

            var log = CaptureStandardError(() =>
            {
                var sequence = new TaskSequence();
                sequence.Append(() => order += "a");
                sequence.Append(() => throw new InvalidOperationException(marker));
                sequence.Append(() => { order += "b"; done.Set(); });
                Assert.True(done.Wait(2000));
            }, marker);

            Assert.Equal("ab", order);
            Assert.Contains("TaskSequence Failed.", log);
            Assert.Contains(marker, log);
        }

        [Fact]
        public void LogExceptionLogsWhatItCatchesUnderTheFirstSentence()
        {
            var marker = Guid.NewGuid().ToString();

            var log = CaptureStandardError(
                () => ExceptionExtensions.LogException("Saving failed.", () => throw new InvalidOperationException(marker)),
                marker);

            Assert.Contains("Saving failed.", log);
            Assert.Contains(marker, log);
        }
    }
}
