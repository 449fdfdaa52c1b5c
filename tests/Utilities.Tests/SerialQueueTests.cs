/*
 * Tests SerialQueue, which runs asynchronous jobs that each take a CancellationToken. Jobs run one
 * at a time and in enqueue order. Enqueuing while a job runs cancels that job's token, and the new
 * job waits for it to finish. HasPending and HasPendingProperty report whether a job is in
 * progress. Every wait uses the shared five-second Timeout, so a stuck queue fails the test
 * instead of hanging.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Utilities.Tests
{
    public class SerialQueueTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        [Fact]
        public async Task EnqueueRunsJobsOneAtATimeInOrder()
        {
            var queue = new SerialQueue();
            var order = new ConcurrentQueue<int>();
            var running = 0;
            var maxRunning = 0;
            // Each job ignores its token, so the delay runs in full even if a later enqueue
            // cancels it. The order [0, 1, 2] shows each job still finished before the next began.
            var jobs = new List<Task<bool>>();

            for (var i = 0; i < 3; i++)
            {
                var id = i;
                jobs.Add(queue.Enqueue(async _ =>
                {
                    var now = Interlocked.Increment(ref running);
                    // maxRunning records the highest number of jobs seen running at once. It ends
                    // at 1, meaning no two jobs overlapped.
                    InterlockedMax(ref maxRunning, now);
                    await Task.Delay(20);
                    order.Enqueue(id);
                    Interlocked.Decrement(ref running);
                }));
            }
            await Task.WhenAll(jobs).WaitAsync(Timeout);

            Assert.Equal(new[] { 0, 1, 2 }, order);
            Assert.Equal(1, maxRunning);
        }

        [Fact]
        public async Task NewJobCancelsTheRunningOneAndRunsAfterIt()
        {
            var queue = new SerialQueue();
            // RunContinuationsAsynchronously keeps SetResult inside the job from running the
            // test's awaiting code inline on the job's own thread.
            var started = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var log = new ConcurrentQueue<string>();

            var first = queue.Enqueue(async token =>
            {
                started.SetResult(true);
                // An infinite delay can end only through the token, so "first cancelled" is logged
                // only if enqueuing second cancelled it.
                try { await Task.Delay(System.Threading.Timeout.Infinite, token); }
                catch (OperationCanceledException) { log.Enqueue("first cancelled"); }
            });
            await started.Task.WaitAsync(Timeout);
            var second = queue.Enqueue(_ =>
            {
                log.Enqueue("second");
                return Task.CompletedTask;
            });

            Assert.True(await second.WaitAsync(Timeout));
            // first still completes with true, since its job catches the cancellation. The log
            // shows first ended before second ran.
            Assert.True(await first);
            Assert.Equal(new[] { "first cancelled", "second" }, log);
        }

        [Fact]
        public async Task HasPendingFollowsTheRunningJob()
        {
            var queue = new SerialQueue();
            var seen = new ConcurrentQueue<bool>();
            using var subscription = queue.HasPendingProperty.Subscribe(seen.Enqueue);
            var started = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var release = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            Assert.False(queue.HasPending);
            var job = queue.Enqueue(async _ =>
            {
                started.SetResult(true);
                await release.Task;
            });
            await started.Task.WaitAsync(Timeout);
            Assert.True(queue.HasPending);
            release.SetResult(true);
            await job.WaitAsync(Timeout);

            Assert.False(queue.HasPending);
            // Subscribing reports false. The running job makes it true, and completion makes it
            // false again.
            Assert.Equal(new[] { false, true, false }, seen);
        }

        /// <summary>
        /// InterlockedMax raises target to value by compare-and-swap. It rereads and retries when
        /// another thread changed target between the read and the swap, and it stops once target is
        /// already at least value.
        /// </summary>
        private static void InterlockedMax(ref int target, int value)
        {
            int current;
            while ((current = Volatile.Read(ref target)) < value
                && Interlocked.CompareExchange(ref target, value, current) != current) { }
        }
    }
}
