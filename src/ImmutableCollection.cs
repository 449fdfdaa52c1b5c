/*
 * Gives immutable lists, sets, dictionaries and arrays a common read-only view that pairs a count
 * fixed at creation with the sequence to enumerate. The static helpers build these views and keep
 * the count in step, for example by adding both counts in Concat, so Count never enumerates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Utilities
{
    public class ImmutableCollection<T> : IImmutableCollection<T>
    {
        private readonly int _Count;
        private readonly IEnumerable<T> Enumerable;

        public int Count => _Count;

        /// <summary>
        /// The count is taken as given; each factory below passes the source's own count.
        /// </summary>
        internal ImmutableCollection(int count, IEnumerable<T> enumerable)
        {
            this._Count = count;
            this.Enumerable = enumerable;
        }

        public IEnumerator<T> GetEnumerator() => Enumerable.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Enumerable.GetEnumerator();
    }

    public static class ImmutableCollection
    {
        public static IImmutableCollection<T> Create<T>(params T[] items)
        {
            // The params array is wrapped as is, not copied, so a caller who passes an array and
            // later changes it sees the change when enumerating.
            return new ImmutableCollection<T>(items.Length, items);
        }

        public static IImmutableCollection<T> AsCollection<T>(this IImmutableList<T> list)
        {
            return new ImmutableCollection<T>(list.Count, list);
        }

        public static IImmutableCollection<T> AsCollection<T>(this IImmutableSet<T> set)
        {
            return new ImmutableCollection<T>(set.Count, set);
        }

        public static IImmutableCollection<KeyValuePair<K, V>> AsCollection<K, V>(this IImmutableDictionary<K, V> dictionary)
        {
            return new ImmutableCollection<KeyValuePair<K, V>>(dictionary.Count, dictionary);
        }

        public static IImmutableCollection<T> ToImmutableCollection<T>(this IEnumerable<T> items)
        {
            // The input is enumerated once into an ImmutableList, which fixes the contents of a
            // lazy or one-shot sequence at this point.
            return ImmutableList.ToImmutableList(items).AsCollection();
        }

        public static IImmutableCollection<T> Select<S, T>(this IImmutableCollection<S> collection, Func<S, T> selector)
        {
            // The projection is lazy, so the selector runs again on every enumeration; the count
            // comes from the source because a projection keeps the element count.
            return new ImmutableCollection<T>(collection.Count, Enumerable.Select(collection, selector));
        }

        public static IImmutableCollection<T> Concat<T>(this IImmutableCollection<T> left, IImmutableCollection<T> right)
        {
            return new ImmutableCollection<T>(left.Count + right.Count, Enumerable.Concat(left, right));
        }

        public static IImmutableCollection<K> KeyCollection<K, V>(this IImmutableDictionary<K, V> dictionary)
        {
            return new ImmutableCollection<K>(dictionary.Count, dictionary.Keys);
        }

        public static IImmutableCollection<V> ValueCollection<K, V>(this IImmutableDictionary<K, V> dictionary)
        {
            return new ImmutableCollection<V>(dictionary.Count, dictionary.Values);
        }
    }
}
