/*
 * Tests the Value wrappers. Eager holds a computed value. Lazy defers its getter to the first read
 * and caches the result. Concurrent does the same across threads. Select keeps the ValueType of
 * its source. A Concurrent getter that throws is retried on the next read instead of the failure
 * being cached.
 */
using System;
using System.Threading;
using Xunit;

namespace Utilities.Tests
{
    public class ValueTests
    {
        [Fact]
        public void LazyRunsItsGetterOnce()
        {
            var calls = 0;
            var value = Value.Lazy(() => ++calls);

            Assert.Equal(0, calls);
            Assert.Equal(1, value.Value);
            Assert.Equal(1, value.Value);
            Assert.Equal(1, calls);
            Assert.Equal(ValueType.Lazy, value.Type);
        }

        [Fact]
        public void SelectKeepsTheKindOfItsSource()
        {
            var eager = Value.Eager(2).Select(n => n * 3);
            Assert.Equal(ValueType.Eager, eager.Type);
            Assert.Equal(6, eager.Value);

            var calls = 0;
            // Select on a lazy source is deferred too: the mapper has not run until Value is read.
            var lazy = Value.Lazy(() => 2).Select(n => { calls++; return n * 3; });
            Assert.Equal(0, calls);
            Assert.Equal(ValueType.Lazy, lazy.Type);
            Assert.Equal(6, lazy.Value);

            var concurrent = Value.Concurrent(() => 2).Select(n => n * 3);
            Assert.Equal(ValueType.Concurrent, concurrent.Type);
            Assert.Equal(6, concurrent.Value);
        }

        [Fact]
        public void ConcurrentRunsItsGetterOnceAcrossThreads()
        {
            var calls = 0;
            var value = Value.Concurrent(() =>
            {
                Interlocked.Increment(ref calls);
                Thread.Sleep(20);
                return 7;
            });

            var reads = new int[4];
            // The barrier releases all four threads together, so their first reads overlap while
            // the getter is sleeping for 20 ms.
            using var start = new Barrier(reads.Length);
            var threads = new Thread[reads.Length];
            for (var i = 0; i < threads.Length; i++)
            {
                var index = i;
                threads[i] = new Thread(() => { start.SignalAndWait(); reads[index] = value.Value; });
                threads[i].Start();
            }
            foreach (var thread in threads)
                thread.Join();

            Assert.All(reads, r => Assert.Equal(7, r));
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ConcurrentRetriesAfterItsGetterThrows()
        {
            var calls = 0;
            // The first call throws. The second returns calls, now 2, and that result is cached; a
            // third run would have returned 3, so the last assert shows the getter was not called
            // again.
            var value = Value.Concurrent(() => ++calls == 1 ? throw new InvalidOperationException() : calls);

            Assert.Throws<InvalidOperationException>(() => value.Value);
            Assert.Equal(2, value.Value);
            Assert.Equal(2, value.Value);
        }
    }
}
