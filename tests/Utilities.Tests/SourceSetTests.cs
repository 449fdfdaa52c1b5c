/*
 * Tests ISourceSet pipelines. ToSourceSet wraps an ObservableSet, and Produce makes live views
 * that raise SetChanged. Subscribe reports the current items as one change and then forwards later
 * changes. The facts cover Select, Where, OfType, Cast, Concat and Flatten, and the attached
 * counters show when inner property sources get hooked and released. Sorted orders items ordinally
 * and Describe sorts the tokens of one change ("+x", "-x", "o>n"), so each event becomes one fixed
 * string. Follow collects those strings for a source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class SourceSetTests
    {
        private static string Sorted(IEnumerable<string> items) => string.Join(" ", items.OrderBy(s => s, StringComparer.Ordinal));

        private static string Describe(ISetChangedEventArgs<string> e) =>
            Sorted(e.Changes.Select(c => c.Read(n => "+" + n, o => "-" + o, (o, n) => o + ">" + n)));

        /// <summary>
        /// The subscription handle is discarded, so following lasts for the rest of the test.
        /// </summary>
        private static List<string> Follow(ISourceSet<string> source)
        {
            var heard = new List<string>();
            source.Subscribe((set, e) => heard.Add(Describe(e)));
            return heard;
        }

        [Fact]
        public void ToSourceSetFollowsTheSetAndDisposeDetachesOnlyThatView()
        {
            var set = new ObservableSet<string>(new[] { "a" });
            var source = set.ToSourceSet();
            // Two views come from one source. Disposing one stops only its own events, while the
            // other keeps hearing changes and tracking the items.
            var view = source.Produce();
            var other = source.Produce();
            var heard = new List<string>();
            view.SetChanged += (s, e) => heard.Add("view " + Describe((ISetChangedEventArgs<string>)e));
            other.SetChanged += (s, e) => heard.Add("other " + Describe((ISetChangedEventArgs<string>)e));

            set.Add("b");
            view.Dispose();
            set.Replace("a", "c");

            Assert.Equal(new[] { "view +b", "other +b", "other a>c" }, heard);
            Assert.Equal("b c", Sorted(other));
        }

        [Fact]
        public void SubscribeReplaysTheSetAndItsHandleReleasesEverythingProduced()
        {
            var attached = 0;
            var set = new ObservableSet<string>(new[] { "a", "b" });
            var heard = new List<string>();
            // Each item maps to a property source whose add and remove handlers move attached.
            // Subscribing attaches one per item, which gives 2. Removing "a" releases its own, and
            // disposing the subscription releases the rest. "c" is added after Dispose and is
            // never heard.
            var subscription = set.ToSourceSet()
                .SelectMany(s => PropertySource.Create(() => s, (Action h) => attached++, (Action h) => attached--).ToSourceSet())
                .Subscribe((produced, e) => heard.Add(Describe(e)));
            Assert.Equal(2, attached);

            set.Remove("a");
            Assert.Equal(1, attached);
            subscription.Dispose();
            Assert.Equal(0, attached);
            set.Add("c");

            Assert.Equal(new[] { "+a +b", "-a" }, heard);
        }

        [Fact]
        public void AsEnumerableProducesASetForEachEnumerationAndReleasesIt()
        {
            var attached = 0;
            var property = PropertySource.Create(() => "a", (Action h) => attached++, (Action h) => attached--);
            // The enumerator holds a produced set, so attached is 1 while enumerating and returns
            // to 0 on Dispose. Assert.Equal then enumerates again, which produces a fresh set.
            var items = SourceSet.Create(() => new PropertyDisposableSet<string>(property)).AsEnumerable();
            using (var enumerator = items.GetEnumerator())
            {
                Assert.Equal(1, attached);
                Assert.True(enumerator.MoveNext());
                Assert.Equal("a", enumerator.Current);
                Assert.False(enumerator.MoveNext());
            }
            Assert.Equal(0, attached);
            Assert.Equal(new[] { "a" }, items);
        }

        [Fact]
        public void LazyReadsItsItemsOnceOnFirstProduction()
        {
            var reads = 0;
            // The factory runs on the first production, not at creation. Both enumerations reuse
            // its result, so reads ends at 1.
            var source = SourceSet.Lazy(() => { reads++; return new[] { "a", "b" }; });
            Assert.Equal(0, reads);
            Assert.Equal("a b", Sorted(source.AsEnumerable()));
            Assert.Equal("a b", Sorted(source.AsEnumerable()));
            Assert.Equal(1, reads);
        }

        [Fact]
        public void UnitUnitsAndEmptyHoldTheirItems()
        {
            Assert.Equal(new[] { "+a" }, Follow(SourceSet.Unit("a")));
            Assert.Equal(new[] { "+a +b" }, Follow(SourceSet.Units("a", "b")));
            // Empty has nothing to report on subscribe and never changes, so no event is heard.
            Assert.Empty(Follow(SourceSet.Empty<string>()));
        }

        [Fact]
        public void SelectFollowsAnAddARemoveAndAReplaceAsOneReplace()
        {
            // names maps both "c" and "d" to "C". Trace: subscribing gives +A, then +B and -A, and
            // b to c gives B>C. c to d maps C to C, which is no change, so nothing more is heard.
            var names = new Dictionary<string, string> { ["a"] = "A", ["b"] = "B", ["c"] = "C", ["d"] = "C" };
            var set = new ObservableSet<string>(new[] { "a" });
            var heard = Follow(set.ToSourceSet().Select(s => names[s]));

            set.Add("b");
            set.Remove("a");
            set.Replace("b", "c");
            set.Replace("c", "d");

            Assert.Equal(new[] { "+A", "+B", "-A", "B>C" }, heard);
        }

        [Fact]
        public void WhereFollowsAReplaceAcrossTheCondition()
        {
            var set = new ObservableSet<string>(new[] { "a1", "b1" });
            // Trace: subscribing gives +a1, with b1 filtered out, and b2 is ignored. a1 to b3
            // leaves the condition (-a1) and b3 to a2 enters it (+a2). b1 to b4 stays outside on
            // both ends and raises nothing.
            var heard = Follow(set.ToSourceSet().Where(s => s[0] == 'a'));

            set.Add("b2");
            set.Replace("a1", "b3");
            set.Replace("b3", "a2");
            set.Replace("b1", "b4");

            Assert.Equal(new[] { "+a1", "-a1", "+a2" }, heard);
        }

        [Fact]
        public void OfTypeKeepsOnlyItemsOfTheType()
        {
            var set = new ObservableSet<object>(new object[] { "a", 1 });
            // The integers are filtered out both at the initial report and on the later add.
            var heard = Follow(set.ToSourceSet().OfType<string>());

            set.Add(2);
            set.Add("b");

            Assert.Equal(new[] { "+a", "+b" }, heard);
        }

        [Fact]
        public void CastThrowsWhenAnItemOfAnotherTypeArrives()
        {
            var set = new ObservableSet<object>(new object[] { "a" });
            var heard = Follow(set.ToSourceSet().Cast<string>());

            set.Add("b");
            // Delivery is synchronous, so the failed cast surfaces from set.Add itself and 1 is
            // never heard.
            Assert.Throws<InvalidCastException>(() => set.Add(1));

            Assert.Equal(new[] { "+a", "+b" }, heard);
        }

        [Fact]
        public void ConcatForwardsChangesInsideEitherSetWithAllTheOldItems()
        {
            var left = new ObservableSet<string>(new[] { "a" });
            var right = new ObservableSet<string>(new[] { "b" });
            var heard = new List<string>();
            // OldItems is the combined content before each change: empty for the initial report,
            // then "a b" before "+c", then "a b c" before "-a".
            left.ToSourceSet().Concat(right.ToSourceSet()).Subscribe((set, e) => heard.Add(Describe(e) + " of " + Sorted(e.OldItems)));

            right.Add("c");
            left.Remove("a");

            Assert.Equal(new[] { "+a +b of ", "+c of a b", "-a of a b c" }, heard);
            Assert.Equal("a b c", Sorted(SourceSet.Unit("a").Concat(SourceSet.Unit("b"), SourceSet.Unit("c")).AsEnumerable()));
        }

        [Fact]
        public void FlattenFollowsTheOuterSetAndEachInnerSet()
        {
            var inner = new ObservableSet<string>(new[] { "a" });
            var innerSource = inner.ToSourceSet();
            var unitX = SourceSet.Unit("x");
            var outer = new ObservableSet<ISourceSet<string>>(new[] { unitX });
            // Trace: subscribing gives +x, adding innerSource gives +a, and inner's new "b" gives
            // +b. Swapping x's unit for y reports "+y -x" as one event. Removing innerSource drops
            // a and b, and after that inner's "c" is not heard.
            var heard = Follow(outer.ToSourceSet().Flatten());

            outer.Add(innerSource);
            inner.Add("b");
            outer.Replace(unitX, SourceSet.Unit("y"));
            outer.Remove(innerSource);
            inner.Add("c");

            Assert.Equal(new[] { "+x", "+a", "+b", "+y -x", "-a -b" }, heard);
        }

        [Fact]
        public void FlattenWithChildrenFollowsChangesDeepInTheTree()
        {
            var children = new Dictionary<string, ObservableSet<string>>
            {
                ["root"] = new ObservableSet<string>(new[] { "x" }),
                ["x"] = new ObservableSet<string>(),
                ["y"] = new ObservableSet<string>(),
            };
            // Children come from the dictionary, so root's set holds x and x's set is empty at
            // first. Subscribing gives "+root +x". Adding y under x gives +y. Removing x from root
            // also removes its descendant y, which gives "-x -y".
            var heard = Follow(SourceSet.Unit("root").Flatten(n => children[n].ToSourceSet()));

            children["x"].Add("y");
            children["root"].Remove("x");

            Assert.Equal(new[] { "+root +x", "+y", "-x -y" }, heard);
        }
    }
}
