/*
 * Tests the bridge between observable sets and binding lists. A binding list produced from a
 * source set follows the set in arrival or sorted order and refuses edits. A BindingList or a
 * property turned into a source set reports its changes as set batches. Helpers record what each
 * side raises, as strings or as ListChangedType values, so each test compares one list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class BindingListTests
    {
        /// <summary>
        /// Sorts ordinally before joining, so the recorded text depends neither on the order of
        /// events within a batch nor on set order.
        /// </summary>
        private static string Sorted(IEnumerable<string> items, string separator) =>
            string.Join(separator, items.OrderBy(s => s, StringComparer.Ordinal));

        /// <summary>
        /// Records each SetChanged batch as its sorted changes, written +new, -old or old&gt;new,
        /// followed by " of " and the sorted items held before the batch.
        /// </summary>
        private static List<string> Follow(ISourceSet<string> source)
        {
            var heard = new List<string>();
            source.Subscribe((set, e) => heard.Add(
                Sorted(e.Changes.Select(c => c.Read(n => "+" + n, o => "-" + o, (o, n) => o + ">" + n)), " ")
                + " of " + Sorted(e.OldItems, ",")));
            return heard;
        }

        /// <summary>
        /// Keeps only the ListChangedType of each ListChanged event, in the order raised.
        /// </summary>
        private static List<ListChangedType> ListenToList(IBindingList list)
        {
            var changes = new List<ListChangedType>();
            list.ListChanged += (s, e) => changes.Add(e.ListChangedType);
            return changes;
        }

        [Fact]
        public void ProduceBindingListMirrorsTheSetInArrivalOrder()
        {
            var set = new ObservableSet<string>(new[] { "a" });
            using (var list = set.ToSourceSet().ProduceBindingList())
            {
                var changes = ListenToList(list);
                set.Add("c");
                set.Add("b");
                set.Replace("c", "d");
                set.Remove("a");

                // Unsorted order is arrival order and Replace keeps the slot: a, then a,c, then
                // a,c,b, then d takes c's slot as a,d,b, and removing a leaves d,b.
                Assert.Equal(new[] { "d", "b" }, list.ToArray());
                Assert.Equal(new[] { ListChangedType.ItemAdded, ListChangedType.ItemAdded, ListChangedType.ItemChanged, ListChangedType.ItemDeleted }, changes);
            }
        }

        [Fact]
        public void SortedBindingListReplacesInPlaceOnlyWhileTheOrderHolds()
        {
            var set = new ObservableSet<string>(new[] { "d", "b", "f" });
            using (var list = set.ToSourceSet().ProduceBindingList(true))
            {
                var changes = ListenToList(list);
                set.Add("c");
                set.Replace("d", "e");
                set.Replace("b", "g");

                // Sorted start b,d,f; adding c gives b,c,d,f. The value e still falls between c
                // and f, so it replaces d in place as ItemChanged. The value g belongs after f, so
                // b is deleted and g added, giving c,e,f,g.
                Assert.Equal(new[] { "c", "e", "f", "g" }, list.ToArray());
                Assert.Equal(new[] { ListChangedType.ItemAdded, ListChangedType.ItemChanged, ListChangedType.ItemDeleted, ListChangedType.ItemAdded }, changes);
            }
        }

        [Fact]
        public void BindingListRefusesEdits()
        {
            using (var list = SourceSet.Units("a").ProduceBindingList())
            {
                IBindingList bindingList = list;
                // Every mutating IBindingList member throws NotSupportedException, and the single
                // item is left as it was.
                Assert.Throws<NotSupportedException>(() => bindingList.Add("b"));
                Assert.Throws<NotSupportedException>(() => bindingList.Insert(0, "b"));
                Assert.Throws<NotSupportedException>(() => bindingList[0] = "b");
                Assert.Throws<NotSupportedException>(() => bindingList.Remove("a"));
                Assert.Throws<NotSupportedException>(() => bindingList.RemoveAt(0));
                Assert.Throws<NotSupportedException>(() => bindingList.Clear());
                Assert.Throws<NotSupportedException>(() => bindingList.AddNew());
                Assert.Equal(new[] { "a" }, list.ToArray());
            }
        }

        [Fact]
        public void ToSourceSetOfABindingListTurnsListChangesIntoSetChanges()
        {
            var items = new BindingList<string> { "a", "b" };
            var heard = Follow(items.ToSourceSet());

            items.Insert(0, "x");
            items.RemoveAt(0);
            items[0] = "c";
            items[1] = items[1];
            items.Clear();

            // Subscribing reports the existing a,b as adds with no old items. Inserting x adds it,
            // and RemoveAt(0) removes x again. Setting [0] to c is a replace a>c. Assigning [1]
            // its own value adds no entry. Clear removes b and c in one batch.
            Assert.Equal(new[] { "+a +b of ", "+x of a,b", "-x of a,b,x", "a>c of a,b", "-b -c of b,c" }, heard);
        }

        [Fact]
        public void ToSourceSetOfAPropertyTurnsItsValueIntoAnAddAReplaceAndARemove()
        {
            var property = Property.FromValue<string>(null);
            var heard = Follow(property.ToSourceSet());

            property.Value = "a";
            property.Value = "b";
            property.Value = null;

            // Null counts as no value: null to a is an add, a to b a replace, and b to null a
            // remove.
            Assert.Equal(new[] { "+a of ", "a>b of a", "-b of b" }, heard);
        }
    }
}
