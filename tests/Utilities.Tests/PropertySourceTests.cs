/*
 * Exercises PropertySource factories and operators through small xUnit facts. Each fact builds a
 * source, subscribes with RawSubscribe or Subscribe, drives changes and asserts on exact counts or
 * recorded values. Changes are driven synchronously, through the notify action that Create hands
 * back or by setting values made by Property.FromValue, so every count can be traced step by step.
 * The Periodic fact is the one that depends on a background timer. RecordingContext shows whether
 * a read or an observer ran inside SynchronizationContext.Send.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Utilities.Diagnostics;
using Xunit;

namespace Utilities.Tests
{
    public class PropertySourceTests
    {
        /// <summary>
        /// Only Send is overridden. Inside is true exactly while the sent callback runs, so a
        /// getter or an observer can check whether it was reached through this context.
        /// </summary>
        private class RecordingContext : SynchronizationContext
        {
            public bool Inside;

            public override void Send(SendOrPostCallback d, object state)
            {
                Inside = true;
                // The finally block resets Inside even if the callback throws, so a failing
                // observer does not leave later reads looking as if they ran inside the context.
                try { d(state); }
                finally { Inside = false; }
            }
        }

        [Fact]
        public void CreateWithNotifyReadsOnDemandAndNotifiesLiveSubscribers()
        {
            var value = 1;
            var source = PropertySource.Create(() => value, out Action notify);
            var count = 0;

            // This notify comes before any subscription, so it is not counted. Only the notify on
            // the next value change falls inside the subscription, which gives count 1; the notify
            // after Dispose is not heard either.
            notify();
            var subscription = source.RawSubscribe(() => count++);
            value = 2;
            notify();
            subscription.Dispose();
            notify();

            // Value calls the getter on demand, so it sees 2 even though no notification ran after
            // the last assignment.
            Assert.Equal(2, source.Value);
            Assert.Equal(1, count);
        }

        [Fact]
        public void CreateWithAddRemoveHandlersAttachesForTheSubscriptionOnly()
        {
            EventHandler handlers = null;
            Action actions = null;
            // Both handler shapes are covered: EventHandler and Action. The count of 11 is 1 from
            // the event plus 10 from the action. The null checks after Dispose show that the
            // remove callback took off the same delegate the add callback attached.
            var fromEvent = PropertySource.Create(() => 1, (EventHandler h) => handlers += h, (EventHandler h) => handlers -= h);
            var fromAction = PropertySource.Create(() => 2, (Action a) => actions += a, (Action a) => actions -= a);
            var count = 0;

            var first = fromEvent.RawSubscribe(() => count += 1);
            var second = fromAction.RawSubscribe(() => count += 10);
            handlers(this, EventArgs.Empty);
            actions();
            first.Dispose();
            second.Dispose();

            Assert.Equal(11, count);
            Assert.Null(handlers);
            Assert.Null(actions);
            Assert.Equal((1, 2), (fromEvent.Value, fromAction.Value));
        }

        [Fact]
        public void ReturnReportsItsValueOnce()
        {
            var seen = new List<int>();

            // Subscribe reports the current value straight away. Return never changes, so exactly
            // one value arrives even though the subscription is disposed at once.
            PropertySource.Return(5).Subscribe(seen.Add).Dispose();

            Assert.Equal(new[] { 5 }, seen);
        }

        [Fact]
        public void DistinctPassesTheFirstNotificationThenOnlyChanges()
        {
            var value = 0;
            var source = PropertySource.Create(() => value, out Action notify);
            var count = 0;
            // Trace: the first notify passes with value 0 (count 1), the second carries the same 0
            // and is dropped, the notify after value = 1 passes (count 2), and the last is
            // dropped.
            using var subscription = source.Distinct().RawSubscribe(() => count++);

            notify();
            notify();
            value = 1;
            notify();
            notify();

            Assert.Equal(2, count);

            // An observer that changes the source again is told of that change once.
            var other = 0;
            var otherSource = PropertySource.Create(() => other, out Action notifyOther);
            var seen = new List<int>();
            // Trace: the first notify passes 0. After other = 1 the observer records 1, sets 2 and
            // notifies again from inside itself, which records 2. The final notify still carries 2
            // and is dropped, giving [0, 1, 2].
            using var reentered = otherSource.Distinct().RawSubscribe(() => { seen.Add(other); if (other == 1) { other = 2; notifyOther(); } });
            notifyOther();
            other = 1;
            notifyOther();
            notifyOther();
            Assert.Equal(new[] { 0, 1, 2 }, seen);
        }

        [Fact]
        public void SelectAndSelectManyFollowOuterAndCurrentInnerSource()
        {
            var outer = Property.FromValue(1);
            var inner = Property.FromValue(10);
            var doubled = new List<int>();
            var chosen = new List<int>();
            using var first = outer.Select(x => x * 2).Subscribe(doubled.Add);
            // Trace for SelectMany: subscribing reports inner's 10, and inner = 11 reports 11.
            // outer = -3 switches to Return(3), which reports 3. After the switch, inner = 12 is
            // no longer followed. Select reports 2 and then -6, and it never reacts to inner.
            using var second = outer.SelectMany(x => x > 0 ? inner : PropertySource.Return(-x)).Subscribe(chosen.Add);

            inner.Value = 11;
            outer.Value = -3;
            inner.Value = 12;

            Assert.Equal(new[] { 2, -6 }, doubled);
            Assert.Equal(new[] { 10, 11, 3 }, chosen);
        }

        [Fact]
        public void MergeCombinesTheCurrentValuesOfAllSides()
        {
            var left = Property.FromValue(1);
            var right = Property.FromValue("a");
            var seen = new List<string>();
            // Trace: subscribing gives "a" + 1, left = 2 gives "a2", and right = "b" gives "b2".
            // Merge without a selector yields a tuple, and the three-way overload appends Return's
            // "x".
            using var subscription = left.Merge(right, (l, r) => r + l).Subscribe(seen.Add);

            left.Value = 2;
            right.Value = "b";

            Assert.Equal(new[] { "a1", "a2", "b2" }, seen);
            Assert.Equal((2, "b"), left.Merge(right).Value);
            Assert.Equal("b2x", left.Merge(right, PropertySource.Return("x"), (l, r, x) => r + l + x).Value);
        }

        [Fact]
        public void AndOrCombineAndDropUnchangedResults()
        {
            var a = Property.FromValue(true);
            var b = Property.FromValue(false);
            var and = a.And(b);
            var or = a.Or(b);
            var andCount = 0;
            var orCount = 0;
            // Trace: a = true and b = false start as and = false, or = true. b = true changes and
            // (andCount 1) and is or's first notification (orCount 1). a = false changes and back
            // (andCount 2) but leaves or true. b = false leaves and unchanged and changes or
            // (orCount 2).
            using var first = and.RawSubscribe(() => andCount++);
            using var second = or.RawSubscribe(() => orCount++);

            Assert.Equal((false, true), (and.Value, or.Value));
            b.Value = true;
            Assert.Equal((true, true), (and.Value, or.Value));
            a.Value = false;
            Assert.Equal((false, true), (and.Value, or.Value));
            b.Value = false;

            Assert.Equal((false, false), (and.Value, or.Value));
            Assert.Equal((2, 2), (andCount, orCount));
        }

        [Fact]
        public void SubscribeReportsTheCurrentValueThenChangesUnderTheComparer()
        {
            var property = Property.FromValue("a");
            var seen = new List<string>();
            // Under OrdinalIgnoreCase, "A" counts as equal to "a" and is not reported. "b" is
            // reported, and "c" comes after Dispose, which gives ["a", "b"].
            var subscription = property.Subscribe(seen.Add, StringComparer.OrdinalIgnoreCase);

            property.Value = "A";
            property.Value = "b";
            subscription.Dispose();
            property.Value = "c";

            Assert.Equal(new[] { "a", "b" }, seen);
        }

        [Fact]
        public void SubscribeToChangesReportsOldAndNewValues()
        {
            var property = Property.FromValue(1);
            var changes = new List<(int, int)>();
            // The first report comes from subscribing, with Old as default(int) 0 and New as 1.
            // Each later set then pairs the previous value with the new one.
            using var subscription = property.SubscribeToChanges(c => changes.Add((c.Old, c.New)));

            property.Value = 2;
            property.Value = 3;

            Assert.Equal(new[] { (0, 1), (1, 2), (2, 3) }, changes);
        }

        [Fact]
        public void PeriodicTicksUntilItsSubscriptionIsDisposed()
        {
            var ticks = 0;
            var reached = new SemaphoreSlim(0);
            // Ticks run on a background timer, so the count goes through Interlocked and Volatile
            // and the test waits on a semaphore rather than asserting straight away.
            var source = PropertySource.Periodic(10, () => 42);

            var subscription = source.RawSubscribe(() =>
            {
                if (Interlocked.Increment(ref ticks) == 3) reached.Release();
            });
            // The test waits for the third tick, with a five-second limit so a stalled timer fails
            // instead of hanging.
            Assert.True(reached.Wait(TimeSpan.FromSeconds(5)));
            subscription.Dispose();
            // The first sleep lets any tick already in flight finish before the count is sampled.
            // The longer sleep after it must then add no ticks at all.
            Thread.Sleep(50);
            var afterDispose = Volatile.Read(ref ticks);
            Thread.Sleep(100);

            Assert.Equal(afterDispose, Volatile.Read(ref ticks));
            Assert.Equal(42, source.Value);
        }

        [Fact]
        public void SynchronizeRunsObserversAndReadsThroughTheContext()
        {
            var context = new RecordingContext();
            var value = 1;
            // The getter returns -1 outside the context. source.Value therefore gives -1, while
            // synchronized.Value reads through Send and gets 2.
            var source = PropertySource.Create(() => context.Inside ? value : -1, out Action notify);
            var synchronized = source.Synchronize(context);
            var heardInside = new List<bool>();
            using var subscription = synchronized.RawSubscribe(() => heardInside.Add(context.Inside));

            value = 2;
            notify();

            Assert.Equal(new[] { true }, heardInside);
            Assert.Equal(2, synchronized.Value);
            Assert.Equal(-1, source.Value);
        }

        [Fact]
        public void NullDelegatesAndAMissingContextAreRejected()
        {
            var source = PropertySource.Return(1);
            Exception error = null;
            // A new Thread starts with no current SynchronizationContext, so the parameterless
            // Synchronize has nothing to use and throws. The exception is caught and stored
            // because an exception thrown on another thread would not reach xUnit.
            var thread = new Thread(() =>
            {
                try { source.Synchronize(); }
                catch (Exception e) { error = e; }
            });
            thread.Start();
            thread.Join();

            Assert.IsType<AssertIsNotNullException>(error);
            Assert.Throws<AssertIsNotNullException>(() => PropertySource.Create<int>(null, () => 1));
            Assert.Throws<AssertIsNotNullException>(() => PropertySource.Create<int>(_ => ExplicitDisposable.Empty, null));
            // Five of the six sources are valid and only the fifth is null, so the check has to
            // cover every argument and not just the first.
            Assert.Throws<AssertIsNotNullException>(() => source.Merge(source, source, source, source, (IPropertySource<int>)null, (a, b, c, d, e, f) => a));
        }
    }
}
