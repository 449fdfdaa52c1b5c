/*
 * Covers two request piles that count outstanding requests, raising Any when the first request
 * arrives and Empty when the last one ends. The concurrent pile tags each request with an excuse
 * text and an Id, lists them in RequestsInfo as "Id | text" and can drop a request after a
 * timeout. The simple pile also raises PropertyChanged for IsEmpty and can forward its busy state
 * to another pile. The remaining facts check small helpers: TemporaryChanges keeps creation order,
 * and ExplicitDisposable and SemaphoreQueueItem act only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Utilities.Tests
{
    public class ConcurrentRequestPileTests
    {
        [Fact]
        public void FirstRequestRaisesAnyAndLastDisposedRaisesEmpty()
        {
            var pile = new ConcurrentRequestPile();
            var any = new List<string>();
            var empty = 0;
            pile.Any += (s, e) => any.Add(e.Text);
            pile.Empty += (s, e) => empty++;

            var saving = pile.CreateRequest(new RequestExcuse("saving"));
            var loading = pile.CreateRequest(new RequestExcuse("loading"));
            // Any fires only for the request that made the pile busy. The second request adds to
            // RequestsInfo without raising it.
            Assert.Equal(new[] { "saving" }, any);
            // The order of RequestsInfo is not fixed, so both sides are sorted before they are
            // compared.
            Assert.Equal(new[] { $"{saving.Id} | saving", $"{loading.Id} | loading" }.OrderBy(i => i), pile.RequestsInfo.OrderBy(i => i));

            saving.Dispose();
            Assert.Equal(0, empty);
            Assert.Equal(new[] { $"{loading.Id} | loading" }, pile.RequestsInfo);

            // Ending loading by Id empties the pile. The Dispose calls after it, including a
            // second one on saving, change nothing, so Empty is counted only once.
            pile.DisposeRequest(loading.Id);
            saving.Dispose();
            loading.Dispose();
            Assert.Equal(1, empty);
            Assert.Empty(pile.RequestsInfo);
        }

        [Fact]
        public async Task RequestWithTimeoutIsDroppedAndRaisesRequestTimeoutOnlyIfLogged()
        {
            var pile = new ConcurrentRequestPile();
            var timedOut = new List<string>();
            var emptied = new TaskCompletionSource<bool>();
            var raised = new TaskCompletionSource<bool>();
            pile.Empty += (s, e) => emptied.TrySetResult(true);
            pile.RequestTimeout += (s, text) =>
            {
                timedOut.Add(text);
                raised.TrySetResult(pile.RequestsInfo.Count == 0);
            };

            // Both requests time out and leave the pile. The quiet one (second argument false)
            // leaves without raising RequestTimeout. The loud one raises it, and by then the
            // request is already gone, which the handler checks with RequestsInfo.Count == 0.
            pile.CreateRequest(new RequestExcuse("quiet", false), 20);
            await emptied.Task.WaitAsync(TimeSpan.FromSeconds(2));
            pile.CreateRequest(new RequestExcuse("loud", true), 20);

            Assert.True(await raised.Task.WaitAsync(TimeSpan.FromSeconds(2)));
            Assert.Equal(new[] { "loud" }, timedOut);
        }

        [Fact]
        public async Task ClearEndsAllRequestsAndWaitsForEmpty()
        {
            var pile = new ConcurrentRequestPile();
            var empty = 0;
            pile.Empty += (s, e) => empty++;
            // Clear on an empty pile must return and raise no Empty. It runs under Task.Run with a
            // time limit, so a Clear that waits forever fails the test.
            await Task.Run(pile.Clear).WaitAsync(TimeSpan.FromSeconds(2));

            pile.CreateRequest(new RequestExcuse("a"));
            pile.CreateRequest(new RequestExcuse("b"));

            await Task.Run(pile.Clear).WaitAsync(TimeSpan.FromSeconds(2));
            Assert.Equal(1, empty);
            Assert.Empty(pile.RequestsInfo);
        }
    }

    public class RequestPileTests
    {
        [Fact]
        public void RequestsRaiseAnyThenEmpty()
        {
            var pile = new RequestPile();
            var events = new List<string>();
            pile.Any += (s, e) => events.Add("Any");
            pile.Empty += (s, e) => events.Add("Empty");
            // Expected order: the IsEmpty PropertyChanged comes before Any when the pile turns
            // busy, and before Empty when it turns idle.
            pile.PropertyChanged += (s, e) => events.Add(e.PropertyName);

            var first = pile.CreateRequest();
            var second = pile.CreateRequest();
            Assert.False(pile.IsEmpty);
            first.Dispose();
            Assert.False(pile.IsEmpty);
            second.Dispose();

            Assert.True(pile.IsEmpty);
            Assert.Equal(new[] { "IsEmpty", "Any", "IsEmpty", "Empty" }, events);
        }

        [Fact]
        public void PokeRaisesAnyAndEmptyOnlyOnEmptyPile()
        {
            var pile = new RequestPile();
            var events = new List<string>();
            pile.Any += (s, e) => events.Add("Any");
            pile.Empty += (s, e) => events.Add("Empty");

            // Poke on an empty pile raises Any and then Empty. While a request is open it raises
            // nothing.
            pile.Poke();
            Assert.Equal(new[] { "Any", "Empty" }, events);

            using (pile.CreateRequest())
            {
                events.Clear();
                pile.Poke();
                Assert.Empty(events);
            }
        }

        [Fact]
        public void PropagationKeepsTargetBusyWhileSourceIs()
        {
            var source = new RequestPile();
            var target = new RequestPile();
            // While the propagation lives, the target stays busy as long as the source has any
            // request, so one Dispose out of two leaves it busy.
            var propagation = source.PropagateTo(target);

            var first = source.CreateRequest();
            var second = source.CreateRequest();
            Assert.False(target.IsEmpty);
            first.Dispose();
            Assert.False(target.IsEmpty);
            second.Dispose();
            Assert.True(target.IsEmpty);

            propagation.Dispose();
            var early = source.CreateRequest();
            Assert.True(target.IsEmpty);

            // A propagation made while the source is busy follows it too.
            using (source.PropagateTo(target))
            {
                Assert.False(target.IsEmpty);
                early.Dispose();
                Assert.True(target.IsEmpty);
            }
        }

        [Fact]
        public void TemporaryChangesListLiveChangesInCreationOrder()
        {
            var changes = new TemporaryChanges<string>();
            // A Change adds itself to the list when it is constructed and removes itself on
            // Dispose. "b" and "c" stay in creation order.
            var a = new TemporaryChanges<string>.Change(changes, "a");
            new TemporaryChanges<string>.Change(changes, "b");
            new TemporaryChanges<string>.Change(changes, "c");

            a.Dispose();

            Assert.Equal(new[] { "b", "c" }, changes);
            Assert.Equal(2, changes.Count);
            Assert.Equal("c", changes[1]);
        }

        [Fact]
        public void ExplicitDisposableRunsItsActionOnceEvenWhenReentered()
        {
            var calls = 0;
            IDisposable disposable = null;
            // The action disposes the same object again from inside itself. That nested call and
            // the later outer call both do nothing, so calls stays 1.
            disposable = ExplicitDisposable.Create(() =>
            {
                if (++calls < 3)
                    disposable.Dispose();
            });

            disposable.Dispose();
            disposable.Dispose();

            Assert.Equal(1, calls);
        }

        [Fact]
        public void SemaphoreQueueItemReleasesOnce()
        {
            var releases = 0;
            // Disposing twice runs the release callback only once.
            var item = new SemaphoreQueueItem<string>(() => releases++, "slot");

            item.Dispose();
            item.Dispose();

            Assert.Equal(1, releases);
        }
    }
}
