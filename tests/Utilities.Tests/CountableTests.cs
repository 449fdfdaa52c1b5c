/*
 * Tests indexed sequences built by Countable: every result must agree when read by index, by
 * enumeration and by Count. Other checks cover caching maps that call their function once per
 * index, lookups that give Nothing outside the range, and exceptions for invalid indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class CountableTests
    {
        /// <summary>
        /// Checks Count, every index from 0 to Count-1, and the enumeration against the same
        /// expected items.
        /// </summary>
        private static void AssertItems<T>(ICountable<T> countable, params T[] expected)
        {
            Assert.Equal(expected.Length, countable.Count);
            Assert.Equal(expected, Enumerable.Range(0, countable.Count).Select(i => countable[i]));
            Assert.Equal(expected, countable.ToArray());
        }

        [Fact]
        public void RangeAppendReverseAndSwapAgreeByIndexAndByEnumeration()
        {
            // Range(1,4) is 1..4, Append adds 5, and Reverse gives 5,4,3,2,1.
            var source = Countable.Range(1, 4).Append(5).Reverse();

            AssertItems(source, 5, 4, 3, 2, 1);
            // Swap(0,3) exchanges 5 and 2; swapping an index with itself returns the same
            // instance.
            AssertItems(source.Swap(0, 3), 2, 4, 3, 5, 1);
            Assert.Same(source, source.Swap(2, 2));
        }

        [Fact]
        public void SegmentTakesAWindowOrEverythingFromTheOffset()
        {
            var source = Countable.Range(10, 6);

            // Range(10,6) is 10..15; Segment(1,3) takes three items from index 1, and Segment(4)
            // takes the rest from index 4.
            AssertItems(source.Segment(1, 3), 11, 12, 13);
            AssertItems(source.Segment(4), 14, 15);
        }

        [Fact]
        public void SelectAndCacheRunsTheMapOncePerIndex()
        {
            var calls = new int[3];
            var mapped = Countable.Range(0, 3).SelectAndCache(i =>
            {
                calls[i]++;
                return i == 1 ? null : i.ToString();
            });

            // Two reads of index 1 and two enumerations still call the map once per index, even
            // when it returns null.
            Assert.Null(mapped[1]);
            Assert.Null(mapped[1]);
            Assert.Equal(new[] { "0", null, "2" }, mapped.ToArray());
            Assert.Equal(new[] { "0", null, "2" }, mapped.ToArray());
            Assert.Equal(new[] { 1, 1, 1 }, calls);
        }

        [Fact]
        public void ZipAndCacheStopsAtTheShorterSourceAndRunsTheSelectorOncePerIndex()
        {
            var calls = 0;
            var zipped = Countable.Range(1, 3).ZipAndCache(Countable.Units("a", "b"), (n, s, i) =>
            {
                calls++;
                return s + n + i;
            });

            // The zip stops at the two-item side; the selector gets both items and the index,
            // giving a+1+0 and b+2+1.
            AssertItems(zipped, "a10", "b21");
            Assert.Equal(2, calls);
        }

        [Fact]
        public void GetOrNothingGivesNothingOutsideTheRange()
        {
            var source = Countable.Units("a", "b");

            // Indices 2 and -1 fall outside the two items and give Nothing instead of throwing.
            Assert.Equal("b", source.GetOrNothing(1).Value);
            Assert.False(source.GetOrNothing(2).HasValue);
            Assert.False(source.GetOrNothing(-1).HasValue);
        }

        [Fact]
        public void ReplaceOutOfRangeAndSegmentPastTheEndThrow()
        {
            var source = Countable.Range(0, 5);

            // Replace accepts only 0..Count-1; a segment of 3 from offset 3 overruns the 5 items
            // and throws, as does a negative offset.
            Assert.Throws<ArgumentOutOfRangeException>(() => source.Replace(5, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => source.Replace(-1, 0));
            Assert.ThrowsAny<Exception>(() => source.Segment(3, 3));
            Assert.ThrowsAny<Exception>(() => source.Segment(-1, 2));
        }
    }
}
