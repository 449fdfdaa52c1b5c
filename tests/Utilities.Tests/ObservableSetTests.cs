/*
 * Checks observable sets, plain and concurrent, for one SetChanged event per edit or batch,
 * carrying the items from before the change and the list of changes. Helper methods render each
 * event as "old items|changes" in sorted text, so tests compare strings. Further tests cover
 * transactions, failed edits, Subscribe, a property-source view, an editable view over delegates,
 * and type casts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class ObservableSetTests
    {
        private static string Sorted(IEnumerable<string> items) => string.Join(",", items.OrderBy(s => s, StringComparer.Ordinal));

        /// <summary>
        /// Each change is read as an add (+new), a removal (-old) or a replacement (old&gt;new);
        /// ordinal sorting puts '+' before '-', so one add and one removal print as "+b -a".
        /// </summary>
        private static string Describe(ISetChangedEventArgs<string> e) =>
            Sorted(e.OldItems) + "|" + string.Join(" ", e.Changes.Select(c => c.Read(n => "+" + n, o => "-" + o, (o, n) => o + ">" + n)).OrderBy(s => s, StringComparer.Ordinal));

        private static List<string> Listen(IObservableSet<string> set)
        {
            var heard = new List<string>();
            // The event argument is cast to the set-specific type to reach OldItems and Changes.
            set.SetChanged += (s, e) => heard.Add(Describe((ISetChangedEventArgs<string>)e));
            return heard;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EditsRaiseOneSetChangedPerBatchWithTheOldItems(bool concurrent)
        {
            // Both set types run the same script and must produce the same events.
            IRangeEditableSet<string> set = concurrent
                ? new ConcurrentObservableSet<string>(new[] { "a" })
                : new ObservableSet<string>(new[] { "a" });
            var heard = Listen(set);

            set.AddRange(new[] { "b", "c" });
            set.Remove("a");
            set.Replace("b", "d");
            // ReplaceRange takes each old and new item as a tuple; here c becomes e.
            set.ReplaceRange(new[] { Tuple.Create("c", "e") });
            set.Add("f");
            set.RemoveRange(new[] { "d" });
            // Clear removes e and f in one event, not one event per item.
            set.Clear();

            Assert.Equal(new[]
            {
                "a|+b +c",
                "a,b,c|-a",
                "b,c|b>d",
                "c,d|c>e",
                "d,e|+f",
                "d,e,f|-d",
                "e,f|-e -f",
            }, heard);
            Assert.Equal(0, set.Count);
        }

        [Fact]
        public void ATransactionGathersEditsIntoOneEventAndARollbackDropsThem()
        {
            var set = new ObservableSet<string>(new[] { "a" });
            var heard = Listen(set);
            // Edits inside a committed transaction reach listeners as one event that holds both
            // changes and the items from before the first edit.
            using (var transaction = set.CreateTransaction())
            {
                set.Add("b");
                set.Remove("a");
                transaction.Commit();
            }
            // This transaction is disposed without Commit, so adding c is undone and no event is
            // raised.
            using (set.CreateTransaction())
            {
                set.Add("c");
            }
            Assert.Equal(new[] { "a|+b -a" }, heard);
            Assert.Equal(new[] { "b" }, set);
        }

        [Fact]
        public void FaultyEditsThrowAndLeaveTheSetAsItWas()
        {
            var set = new ObservableSet<string>(new[] { "a", "b" });
            var heard = Listen(set);

            // A duplicate, a null, a replacement with the same value and removing a missing item
            // each throw the listed type and raise no event.
            Assert.Throws<ArgumentException>(() => set.Add("a"));
            Assert.Throws<ArgumentNullException>(() => set.Add(null));
            Assert.Throws<ArgumentException>(() => set.Replace("a", "a"));
            Assert.Throws<ArgumentException>(() => set.Remove("z"));

            Assert.Empty(heard);
            Assert.Equal("a,b", Sorted(set));
            // A failed edit leaves no transaction open, so the next Add raises its own event.
            Assert.False(set.InTransaction);
            set.Add("c");
            Assert.Equal(new[] { "a,b|+c" }, heard);
        }

        [Fact]
        public void SubscribeReplaysTheContentThenFollowsChangesUntilDisposed()
        {
            var set = new ObservableSet<string>(new[] { "a", "b" });
            var heard = new List<string>();
            // Subscribe first replays the current content as one event with no old items and every
            // item as new.
            var subscription = set.Subscribe(e => heard.Add(Sorted(e.OldItems) + "|" + Sorted(e.Changes.Select(c => c.NewItem))));
            set.Add("c");
            // After disposal, later edits are not heard.
            subscription.Dispose();
            set.Add("d");
            // An empty set replays nothing, so "empty" never appears.
            new ObservableSet<string>().Subscribe(e => heard.Add("empty"));
            Assert.Equal(new[] { "|a,b", "a,b|c" }, heard);
        }

        [Fact]
        public void ToPropertySourceNotifiesOnEachBatchWithTheCurrentContent()
        {
            var set = new ObservableSet<string>();
            var property = set.ToPropertySource();
            var seen = new List<string>();
            // The callback runs once per batch: the single Add and the AddRange of two give two
            // calls.
            using (property.RawSubscribe(() => seen.Add(Sorted(property.Value))))
            {
                set.Add("a");
                set.AddRange(new[] { "b", "c" });
            }
            set.Add("d");
            // d was added after the subscription ended, so only two snapshots were seen, while
            // Value still reads the current set.
            Assert.Equal(new[] { "a", "a,b,c" }, seen);
            Assert.Equal("a,b,c,d", Sorted(property.Value));
        }

        [Fact]
        public void ToEditableSendsEditsToTheDelegatesAndReadsTheSet()
        {
            var set = new ObservableSet<string>(new[] { "a" });
            var edits = new List<string>();
            // The add delegate also adds to the set, while the other two only record, so only the
            // add changes the content and raises an event.
            var editable = set.ToEditable(v => { edits.Add("+" + v); set.Add(v); }, v => edits.Add("-" + v), (o, n) => edits.Add(o + ">" + n));
            var heard = Listen(editable);

            editable.Add("b");
            editable.Remove("a");
            // The remove delegate did not change the set, so a is still present when it is
            // replaced; this call is only recorded too.
            editable.Replace("a", "c");

            Assert.Equal(new[] { "+b", "-a", "a>c" }, edits);
            Assert.Equal(new[] { "a|+b" }, heard);
            Assert.Equal("a,b", Sorted(editable));
        }

        [Fact]
        public void CastsEnumerateAndEditTheSetAsAnotherType()
        {
            var set = new ObservableSet<string>(new[] { "a" });
            // The set is viewed as a set of objects, then cast back to strings for reading.
            IObservableSet<string> cast = ((IObservableSet<object>)set).Cast<string>();
            Assert.Equal(new[] { "a" }, cast.ToArray());

            // The edits below go through the object-typed view into the string set: b is added and
            // then removed, and a becomes c.
            IEditableSet<object> editable = set.Cast<string, object>();
            editable.Add("b");
            editable.Replace("a", "c");
            editable.Remove("b");
            Assert.Equal(new object[] { "c" }, editable.ToArray());
        }
    }
}
