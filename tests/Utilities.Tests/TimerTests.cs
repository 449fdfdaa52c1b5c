/*
 * Tests the timer and task helpers. A OneTimeTimer fires once, or never if cancelled first.
 * TaskTimer.RunAgain triggers its tick. WaitForEventResult subscribes a handler and removes it
 * again. WhenAny yields the first result. Waits are bounded by a five-second timeout, so a hang
 * fails the test instead of blocking the run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Utilities.Tests
{
    public class TimerTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Small event owner whose HasHandlers shows whether a subscriber is still attached once
        /// WaitForEventResult has completed.
        /// </summary>
        private class Source
        {
            public event EventHandler<int> Changed;
            public bool HasHandlers => Changed != null;
            public void Raise(int value) => Changed?.Invoke(this, value);
        }

        [Fact]
        public async Task OneTimeTimerRunsItsCallbackOnce()
        {
            int runs = 0;
            var ran = new TaskCompletionSource<OneTimeTimer>();
            var timer = OneTimeTimer.Start(20, t =>
            {
                Interlocked.Increment(ref runs);
                ran.TrySetResult(t);
            });

            Assert.Same(timer, await ran.Task.WaitAsync(Timeout));
            // Once the callback has run, Cancel returns false, so its result tells whether the
            // cancel actually stopped the callback.
            Assert.False(timer.Cancel());
            Assert.Equal(1, runs);
        }

        [Fact]
        public async Task CancelledOneTimeTimerNeverRuns()
        {
            bool ran = false;
            var timer = OneTimeTimer.Start(500, t => ran = true);
            Assert.True(timer.Cancel());
            // Waits twice the 500 ms due time, which gives a callback that escaped cancellation
            // time to run.
            await Task.Delay(1000);
            Assert.False(ran);
            Assert.False(timer.Cancel());
        }

        [Fact]
        public async Task TaskTimerRunAgainRunsTheTick()
        {
            var ticked = new TaskCompletionSource<bool>();
            using var timer = new TaskTimer(() =>
            {
                ticked.TrySetResult(true);
                return Task.CompletedTask;
            });

            timer.RunAgain();
            Assert.True(await ticked.Task.WaitAsync(Timeout));
        }

        [Fact]
        public async Task WaitForEventResultCompletesOnTheFirstEventMeetingTheCondition()
        {
            var source = new Source();
            var wait = Tasks.WaitForEventResult<int>(h => source.Changed += h, h => source.Changed -= h, e => e > 1);

            // 1 fails the e > 1 condition, so the task stays pending until 2 arrives.
            source.Raise(1);
            Assert.False(wait.IsCompleted);
            source.Raise(2);
            Assert.Equal(2, await wait.WaitAsync(Timeout));
            Assert.False(source.HasHandlers);
        }

        [Fact]
        public async Task WhenAnyGivesTheResultOfTheFirstFinishedTask()
        {
            var never = new TaskCompletionSource<int>();
            Assert.Equal(5, await Tasks.WhenAny(never.Task, Task.FromResult(5)).WaitAsync(Timeout));
        }
    }
}
