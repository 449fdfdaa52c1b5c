/*
 * Helpers for keeping an IList<T> sorted: a binary search that works on any indexable list, and an
 * insert that places a value at the position that search reports.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    internal static class ListHelpers
    {
        internal static void SortedInsert<T>(this IList<T> list, T value, IComparer<T> comparer)
        {
            list.Insert(list.InsertPosition(value, comparer), value);
        }
        internal static int InsertPosition<T>(this IList<T> list, T value, IComparer<T> comparer)
        {
            int pos = list.BinarySearch(value, comparer);
            // On a miss the search returns the bitwise complement of the slot, which ~ turns back
            // into a non-negative index; on a hit the value goes in before the equal element that
            // was found.
            return pos < 0 ? ~pos : pos;
        }
        internal static int BinarySearch<T>(this IList<T> array, T value, IComparer<T> comparer)
        {
            return array.BinarySearch(0, array.Count, value, comparer);
        }
        internal static int BinarySearch<T>(this IList<T> array, int index, int length,
            T value, IComparer<T> comparer)
        {
            int lo = index;
            int hi = index + length - 1;
            while (lo <= hi)
            {
                // The midpoint is written as lo plus half the gap so that lo + hi cannot overflow
                // int on large ranges.
                int i = lo + ((hi - lo) >> 1);
                int order = comparer.Compare(array[i], value);

                if (order == 0) return i;
                if (order < 0)
                {
                    lo = i + 1;
                }
                else
                {
                    hi = i - 1;
                }
            }
            // Example: searching for 4 in [1, 3, 5] moves lo to 2 and hi to 1, so the result is ~2
            // = -3; the complement is negative for every slot, including 0.
            return ~lo;
        }
    }
}
