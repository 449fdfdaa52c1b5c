/*
 * Tests sequence helpers: splitting on separators, cycling, inserting at an index, combinations,
 * unique names, iteration, neighbour pairs and extreme items. Preorder and breadth-first
 * traversals run over one small fixed tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class EnumerablesTests
    {
        /// <summary>
        /// Materialises each part as an array so the results compare structurally; the separators
        /// themselves do not appear in any part.
        /// </summary>
        private static int[][] Split(IEnumerable<int> source) =>
            source.SplitOn(x => x == 0).Select(part => part.ToArray()).ToArray();

        [Fact]
        public void SplitOnStartsANewPartAtEachSeparator()
        {
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3 }, new[] { 4 } }, Split(new[] { 1, 2, 0, 3, 0, 4 }));
        }

        [Fact]
        public void SplitOnGivesAnEmptyPartAfterATrailingSeparatorAndForAnEmptySource()
        {
            // A trailing separator leaves an empty final part, and an empty source yields one
            // empty part, not none.
            Assert.Equal(new[] { new[] { 1 }, new int[0] }, Split(new[] { 1, 0 }));
            Assert.Equal(new[] { new int[0] }, Split(new int[0]));
        }

        [Fact]
        public void CycleRepeatsTheSourceAndRefusesAnEmptyOne()
        {
            Assert.Equal(new[] { 1, 2, 1, 2, 1 }, new[] { 1, 2 }.Cycle().Take(5));
            // Cycle of an empty source throws ArgumentException once enumerated, here at First.
            Assert.Throws<ArgumentException>(() => new int[0].Cycle().First());
        }

        [Fact]
        public void InsertedAtInsertsBeforeTheIndexOrAppendsAtTheLength()
        {
            var source = new[] { 1, 2, 3 };
            Assert.Equal(new[] { 1, 9, 2, 3 }, source.InsertedAt(1, 9));
            Assert.Equal(new[] { 1, 2, 3, 9 }, source.InsertedAt(3, 9));
            // Index 4 is past the length 3, so the source comes back unchanged.
            Assert.Equal(source, source.InsertedAt(4, 9));
        }

        [Fact]
        public void CombineGivesEveryChoiceAtEveryPosition()
        {
            var combinations = new[] { "a", "b" }.Combine(2).Select(c => string.Concat(c)).OrderBy(s => s);
            Assert.Equal(new[] { "aa", "ab", "ba", "bb" }, combinations);
            // Combine(2) gives all 2×2 = 4 strings over a and b; Combine(0) gives one empty
            // combination.
            Assert.Equal(new[] { new string[0] }, new[] { "a" }.Combine(0));
        }

        [Fact]
        public void UniqueNameAppendsTheFirstFreeCounter()
        {
            Assert.Equal("Other", new[] { "Item" }.UniqueName("Other"));
            // Item and Item2 are taken, so the first free counter is 3.
            Assert.Equal("Item3", new[] { "Item", "Item2" }.UniqueName("Item"));
            // With this format and a start counter of 1, Doc (1) is taken, so Doc (2) is returned.
            Assert.Equal("Doc (2)", new[] { "Doc (1)" }.UniqueName("Doc", "{0} ({1})", 1, true));
        }

        [Fact]
        public void IterateAppliesTheStepFromTheStartValue()
        {
            Assert.Equal(new[] { 1, 2, 4, 8 }, 1.Iterate(x => x * 2).Take(4));
            // The indexed step adds its index starting at 0: 0, then 0+0, 0+1 and 1+2.
            Assert.Equal(new[] { 0, 0, 1, 3 }, 0.Iterate((x, i) => x + i).Take(4));
            // A condition ends the sequence: 16 fails x<10, leaving 1,2,4,8; with indices, i<3
            // keeps three items.
            Assert.Equal(new[] { 1, 2, 4, 8 }, 1.Iterate(x => x * 2, x => x < 10));
            Assert.Equal(new[] { 1, 2, 4 }, 1.Iterate((x, i) => x * 2, (x, i) => i < 3));
        }

        [Fact]
        public void CouplesPairsEachItemWithItsPredecessor()
        {
            // Each item is paired with the next one; a single item has no pairs.
            Assert.Equal(new[] { Tuple.Create(1, 2), Tuple.Create(2, 3) }, new[] { 1, 2, 3 }.Couples());
            Assert.Equal(new[] { 3, 5 }, new[] { 1, 2, 3 }.Couples((a, b) => a + b));
            Assert.Empty(new[] { 1 }.Couples());
        }

        [Fact]
        public void MaxByAndMinByPickTheFirstExtremeItemAndRefuseAnEmptySource()
        {
            var words = new[] { "bb", "a", "cc", "d" };
            // bb and cc tie at length 2 and the first, bb, wins; a and d tie at 1 and a wins.
            Assert.Equal("bb", words.MaxBy(w => w.Length));
            Assert.Equal("a", words.MinBy(w => w.Length));
            Assert.Throws<InvalidOperationException>(() => new string[0].MaxBy(w => w.Length));
            Assert.Throws<InvalidOperationException>(() => new string[0].MinBy(w => w.Length));
        }

        [Fact]
        public void PreorderTraverseVisitsEachSubtreeBeforeTheNextSibling()
        {
            // 1 has children 2 and 3, 2 has 4 and 3 has 5, so preorder gives 1,2,4,3,5;
            // AllChildNodes omits the root.
            Assert.Equal(new[] { 1, 2, 4, 3, 5 }, 1.PreorderTraverse(Children));
            Assert.Equal(new[] { 2, 4, 3, 5 }, 1.AllChildNodes(Children));
        }

        [Fact]
        public void BreadthFirstTraversalVisitsLevelByLevel()
        {
            // Leaves give null from Children, so this wrapper turns null into an empty array
            // before the breadth-first traversals.
            Func<int, IEnumerable<int>> children = n => Children(n) ?? new int[0];
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, TreeTraverse.BreadthFirstTraversal(1, children));
            Assert.Equal(new[] { 2, 3, 4, 5 }, TreeTraverse.BreadthFirstChildTraversal(1, children));
        }

        /// <summary>
        /// A fixed tree for the traversal tests; any node other than 1, 2 and 3 is a leaf and
        /// returns null.
        /// </summary>
        private static IEnumerable<int> Children(int node) => node switch
        {
            1 => new[] { 2, 3 },
            2 => new[] { 4 },
            3 => new[] { 5 },
            _ => null
        };
    }
}
