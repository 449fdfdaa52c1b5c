/*
 * Exercises a linked list built from values, ranges, an endless Iterate and an enumerator. It
 * covers lazy Where, Select and Take, edits that return new lists and leave the original's items
 * unchanged, and walks such as Sum, Count and ItemAt. A small enumerator that counts its disposals
 * shows when FromEnumerator releases its source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xunit;

namespace Utilities.Tests
{
    public class LinkedListTests
    {
        /// <summary>
        /// Hands out the given items in order and counts Dispose calls; Reset is not supported.
        /// </summary>
        private sealed class TrackingEnumerator : IEnumerator<int>
        {
            private readonly int[] _Items;
            /// <summary>
            /// Starts before the first item, so the first MoveNext lands on index 0.
            /// </summary>
            private int _Index = -1;
            public int Disposals;

            public TrackingEnumerator(params int[] items) { _Items = items; }

            public int Current => _Items[_Index];
            object IEnumerator.Current => Current;
            public bool MoveNext() => ++_Index < _Items.Length;
            public void Reset() => throw new NotSupportedException();
            public void Dispose() => Disposals++;
        }

        [Fact]
        public void UnitsAndRangeListTheirValuesInOrder()
        {
            Assert.Equal(new[] { 1, 2, 3 }, LinkedList.Units(1, 2, 3));
            Assert.Equal(new[] { 5, 6, 7 }, LinkedList.Range(5, 3));
            Assert.True(LinkedList.Range(5, 0).IsEmpty);
        }

        [Fact]
        public void SelectAndWhereWorkOnAnInfiniteList()
        {
            // Iterate never ends, so this only finishes if Where and Select stay lazy and Take
            // stops the walk: the evens 2, 4 and 6 become 20, 40 and 60.
            var result = LinkedList.Iterate(1, n => n + 1)
                .Where(n => n % 2 == 0)
                .Select(n => n * 10)
                .Take(3);

            Assert.Equal(new[] { 20, 40, 60 }, result);
        }

        [Fact]
        public void RemoveDropsEveryMatch()
        {
            var list = LinkedList.Units(1, 2, 1, 3);

            Assert.Equal(new[] { 2, 3 }, list.Remove(1));
            // With no match, the list comes back with the same items.
            Assert.Equal(new[] { 1, 2, 1, 3 }, list.Remove(9));
        }

        [Fact]
        public void InsertAfterAndBeforePlaceTheItemBesideEachMatch()
        {
            var list = LinkedList.Units(1, 2, 3, 2);

            // The item goes beside every match, and the second call works on the unchanged
            // original.
            Assert.Equal(new[] { 1, 2, 9, 3, 2, 9 }, list.InsertAfter(2, 9));
            Assert.Equal(new[] { 1, 9, 2, 3, 9, 2 }, list.InsertBefore(2, 9));
            Assert.Equal(new[] { 1, 2, 3, 2 }, list.InsertAfter(7, 9));
        }

        [Fact]
        public void ReverseCopiesInReverseOrder()
        {
            var list = LinkedList.Units(1, 2, 3);

            Assert.Equal(new[] { 3, 2, 1 }, list.Reverse());
            Assert.Equal(new[] { 1, 2, 3 }, list);
        }

        [Fact]
        public void TakeEndsAnInfiniteIterate()
        {
            var powers = LinkedList.Iterate(1, n => n * 2);

            Assert.Equal(new[] { 1, 2, 4, 8 }, powers.Take(4));
            // Take(0) gives the empty list.
            Assert.True(powers.Take(0).IsEmpty);
        }

        [Fact]
        public void SumItemAtAndCountWalkTheList()
        {
            var list = LinkedList.Range(1, 4);

            // Range(1, 4) is 1, 2, 3, 4, which sums to 10.
            Assert.Equal(10, list.Sum());
            Assert.Equal(4, list.Count());
            Assert.Equal(0, LinkedList.Empty<int>().Count());
            Assert.Equal(1, list.ItemAt(0));
            Assert.Equal(4, list.ItemAt(3));
            // Index 4 is past the end and throws InvalidOperationException, not an index
            // exception.
            Assert.Throws<InvalidOperationException>(() => list.ItemAt(4));
        }

        [Fact]
        public void FromEnumeratorDisposesTheEnumeratorAtTheEnd()
        {
            var enumerator = new TrackingEnumerator(1, 2);
            var list = LinkedList.FromEnumerator(enumerator);

            // Reading the head pulls one item but does not yet dispose the enumerator.
            Assert.Equal(1, list.Head);
            Assert.Equal(0, enumerator.Disposals);
            Assert.Equal(new[] { 1, 2 }, list);
            // A second walk gives the same items, so the list keeps what it read, and the
            // enumerator, which cannot Reset, is disposed only once.
            Assert.Equal(new[] { 1, 2 }, list);
            Assert.Equal(1, enumerator.Disposals);

            var empty = new TrackingEnumerator();
            // An empty enumerator gives the empty list and has been disposed once by the time
            // IsEmpty is checked.
            Assert.True(LinkedList.FromEnumerator(empty).IsEmpty);
            Assert.Equal(1, empty.Disposals);
        }

        [Fact]
        public void HeadAndTailOfTheEmptyListThrow()
        {
            var empty = LinkedList.Empty<int>();

            Assert.Throws<InvalidOperationException>(() => empty.Head);
            Assert.Throws<InvalidOperationException>(() => empty.Tail);
        }
    }
}
