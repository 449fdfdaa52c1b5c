using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public static class Enumerables
    {
        /// <summary>
        /// Splits the enumerable into sequences of elements that do not fulfil the condition.
        /// </summary>
        /// <typeparam name="T">Type of the enumerable element</typeparam>
        /// <param name="enumerable">Enumerable to be split</param>
        /// <param name="condition">Condition that the element does not fulfil if it starts a new sequence</param>
        /// <returns>Sequences of elements splitted by the condition</returns>
        public static IEnumerable<IEnumerable<T>> SplitOn<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
        {
            // The outer and inner sequences share this one enumerator, so each inner sequence must
            // be fully enumerated before the next is requested; otherwise the outer loop keeps
            // yielding sequences that resume from wherever the enumerator stopped.
            using var enumerator = enumerable.GetEnumerator();

            // Set only by the inner sequence when the source runs out, so the outer loop cannot
            // end until some inner sequence has actually been enumerated to the end.
            bool finished = false;

            // Local iterator rather than a list, so elements are pulled lazily from the shared
            // enumerator as the caller reads each group.
            IEnumerable<T> sequence()
            {
                // A separator element is consumed here and not yielded, so it appears in neither
                // the group it ends nor the one that follows. For example 1,0,2,0,3 split on zero
                // gives 1, then 2, then 3.
                while (enumerator.MoveNext())
                {
                    if (condition(enumerator.Current))
                        yield break;

                    yield return enumerator.Current;
                }

                // Reached only when the source is exhausted, not when a separator ends the group.
                // A trailing separator therefore still produces one more, empty, group, and an
                // empty source produces a single empty group.
                finished = true;
            }

            // Never ends if the caller discards inner sequences without enumerating them to the
            // end.
            while (!finished)
                yield return sequence();
        }

        /// <summary>
        /// Repeats the enumerable infinitely
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to be repeated</param>
        /// <returns>Infinite sequence</returns>
        /// <exception cref="ArgumentException">Enumerable contains no elements.</exception>
        public static IEnumerable<T> Cycle<T>(this IEnumerable<T> enumerable)
        {
            // Any starts its own enumeration, so the source is walked once for this check and then
            // again on every cycle. It must give the same elements each time it is enumerated.
            if (!enumerable.Any())
                throw new ArgumentException("Enumerable cannot be empty.");

            // Never ends on its own; the caller must bound it, for example with Take.
            while (true)
            {
                // A fresh enumeration on each pass, so changes to the underlying collection
                // between passes show up in the output.
                foreach (T item in enumerable)
                    yield return item;
            }
        }

        /// <summary>
        /// Constructs an enumerable from a single value.
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="value">Value to make an enumerable of</param>
        /// <returns>An enumerable containing the value</returns>
        public static IEnumerable<T> Unit<T>(T value) => new T[] { value };

        /// <summary>
        /// Constructs an enumerable from a sequence of values.
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="values">Values to make an enumerable of</param>
        /// <returns>An enumerable containing the values</returns>
        public static IEnumerable<T> Units<T>(params T[] values) => values;

        /// <summary>
        /// Finds the index of an item in the enumerable that satisfies an equality comparison.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="item">Item to search for</param>
        /// <param name="comparer">Equality comparer for searching</param>
        /// <returns>Index of the item, or -1 if the item does not exist</returns>
        public static int IndexOf<T>(this IEnumerable<T> enumerable, T item, IEqualityComparer<T> comparer)
        {
            // Counts every element visited, so the result is the position of the first match only.
            int index = 0;
            foreach (T value in enumerable)
            {
                if (comparer.Equals(value, item))
                    return index;

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Finds the index of an item in the enumerable that satisfies an equality comparison using the default comparer.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="item">Item to search for</param>
        /// <returns>Index of the item, or -1 if the item does not exist</returns>
        public static int IndexOf<T>(this IEnumerable<T> enumerable, T item)
            => IndexOf(enumerable, item, EqualityComparer<T>.Default);

        /// <summary>
        /// Replaces an item with another item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="reference">Item to search for</param>
        /// <param name="newItem">Item to replace with</param>
        /// <returns>Enumerable where the item has been replaced</returns>
        public static IEnumerable<T> Replaced<T>(this IEnumerable<T> enumerable, T reference, T newItem)
            => Replaced(enumerable, reference, newItem, EqualityComparer<T>.Default);

        /// <summary>
        /// Replaces an item with another item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="reference">Item to search for</param>
        /// <param name="newItem">Item to replace with</param>
        /// <param name="comparer">Equality comparer to compare items</param>
        /// <returns>Enumerable where the item has been replaced</returns>
        public static IEnumerable<T> Replaced<T>(this IEnumerable<T> enumerable, T reference, T newItem, IEqualityComparer<T> comparer)
        {
            foreach (T item in enumerable)
            {
                // Every element equal to the reference is replaced, not only the first.
                if (comparer.Equals(item, reference))
                    yield return newItem;
                else
                    yield return item;
            }
        }

        /// <summary>
        /// Replaces an item at an index with another item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="index">Index of the item in the enumerable</param>
        /// <param name="newItem">Item to replace with</param>
        /// <returns>Enumerable where the item has been replaced</returns>
        public static IEnumerable<T> ReplacedAt<T>(this IEnumerable<T> enumerable, int index, T newItem)
        {
            // Index is a local copy, decremented per element, so exactly one position matches. A
            // negative or out-of-range index yields the source unchanged.
            foreach (T item in enumerable)
            {
                if (index == 0)
                    yield return newItem;
                else
                    yield return item;
                index--;
            }
        }

        /// <summary>
        /// Inserts an item after another item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="reference">Item to search for</param>
        /// <param name="newItem">Item to insert after the reference item</param>
        /// <returns>Enumerable where a new item has been inserted after the reference</returns>
        public static IEnumerable<T> InsertedAfter<T>(this IEnumerable<T> enumerable, T reference, T newItem)
            => InsertedAfter(enumerable, reference, newItem, EqualityComparer<T>.Default);

        /// <summary>
        /// Inserts an item after another item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="reference">Item to search for</param>
        /// <param name="newItem">Item to insert after the reference item</param>
        /// <param name="comparer">Equality comparer to compare items</param>
        /// <returns>Enumerable where a new item has been inserted after the reference</returns>
        public static IEnumerable<T> InsertedAfter<T>(this IEnumerable<T> enumerable, T reference, T newItem, IEqualityComparer<T> comparer)
        {
            foreach (T item in enumerable)
            {
                yield return item;

                // Inserted after every matching element, not only the first; with no match the
                // source passes through unchanged.
                if (comparer.Equals(item, reference))
                    yield return newItem;
            }
        }

        /// <summary>
        /// Inserts an item before another item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="reference">Item to search for</param>
        /// <param name="newItem">Item to insert before the reference item</param>
        /// <returns>Enumerable where a new item has been inserted before the reference</returns>
        public static IEnumerable<T> InsertedBefore<T>(this IEnumerable<T> enumerable, T reference, T newItem)
            => InsertedBefore(enumerable, reference, newItem, EqualityComparer<T>.Default);

        /// <summary>
        /// Inserts an item before another item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="reference">Item to search for</param>
        /// <param name="newItem">Item to insert before the reference item</param>
        /// <param name="comparer">Equality comparer to compare items</param>
        /// <returns>Enumerable where a new item has been inserted before the reference</returns>
        public static IEnumerable<T> InsertedBefore<T>(this IEnumerable<T> enumerable, T reference, T newItem, IEqualityComparer<T> comparer)
        {
            foreach (T item in enumerable)
            {
                // Inserted before every matching element, so n matches add n copies of the new
                // item.
                if (comparer.Equals(item, reference))
                    yield return newItem;

                yield return item;
            }
        }

        /// <summary>
        /// Removes an item at an index.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="index">Index of the item to be removed</param>
        /// <returns>Enumerable where the item has been removed</returns>
        public static IEnumerable<T> RemovedAt<T>(this IEnumerable<T> enumerable, int index)
        {
            foreach (T item in enumerable)
            {
                // A negative or out-of-range index removes nothing.
                if (index != 0)
                    yield return item;
                index--;
            }
        }

        /// <summary>
        /// Inserts an item at an index.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="index">Index to insert at</param>
        /// <param name="value">Item to insert</param>
        /// <returns>Enumerable where the item has been inserted</returns>
        public static IEnumerable<T> InsertedAt<T>(this IEnumerable<T> enumerable, int index, T value)
        {
            foreach (T item in enumerable)
            {
                // Inserts before the element currently at that position, so index 0 puts the value
                // first.
                if (index == 0)
                    yield return value;

                yield return item;
                index--;
            }

            // After the loop, index is zero only if it equalled the source length, which lets the
            // value be appended at the end. For a source of three elements, index 3 appends.
            // Larger or negative indices insert nothing.
            if (index == 0)
                yield return value;
        }

        /// <summary>
        /// Removes all instances of a specified item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="item">Item to find and remove</param>
        /// <returns>Enumerable where the item has been removed</returns>
        public static IEnumerable<T> Removed<T>(this IEnumerable<T> enumerable, T item)
            => Removed(enumerable, item, EqualityComparer<T>.Default);

        /// <summary>
        /// Removes all instances of a specified item.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find in</param>
        /// <param name="item">Item to find and remove</param>
        /// <param name="comparer">Equality comparer to compare items</param>
        /// <returns>Enumerable where the item has been removed</returns>
        public static IEnumerable<T> Removed<T>(this IEnumerable<T> enumerable, T item, IEqualityComparer<T> comparer)
        {
            foreach (T value in enumerable)
            {
                if (!comparer.Equals(value, item))
                    yield return value;
            }
        }

        /// <summary>
        /// Concatenates multiple enumerables into one.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerables">List of enumerables, in order, to concatenate</param>
        /// <returns>A concatenated enumerable</returns>
        public static IEnumerable<T> Concat<T>(this IEnumerable<IEnumerable<T>> enumerables)
            => enumerables.SelectMany(item => item);

        /// <summary>
        /// Concatenates multiple enumerables into one.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerables">List of enumerables, in order, to concatenate</param>
        /// <returns>A concatenated enumerable</returns>
        public static IEnumerable<T> Concat<T>(params IEnumerable<T>[] enumerables)
            => enumerables.SelectMany(item => item);

        /// <summary>
        /// Places a separator between elements.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to insert separaters into</param>
        /// <param name="createSeparator">Function that creates a separator when needed</param>
        /// <returns>An enumerable with inserted separators</returns>
        public static IEnumerable<T> Intercalate<T>(this IEnumerable<T> enumerable, Func<T> createSeparator)
        {
            // A single enumerator is used so separators are emitted only between elements. Zero
            // elements give an empty result and one element gives no separator.
            using var enumerator = enumerable.GetEnumerator();

            if (enumerator.MoveNext())
            {
                yield return enumerator.Current;

                while (enumerator.MoveNext())
                {
                    // Called once per gap, so a source of n elements invokes the factory n - 1
                    // times, each time lazily as the output is read.
                    yield return createSeparator();
                    yield return enumerator.Current;
                }
            }
        }

        /// <summary>
        /// Places a separator between elements.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to insert separaters into</param>
        /// <param name="separator">Separator to be inserted</param>
        /// <returns>An enumerable with inserted separators</returns>
        public static IEnumerable<T> Intercalate<T>(this IEnumerable<T> enumerable, T separator)
            => enumerable.Intercalate(() => separator);

        /// <summary>
        /// Zips and creates a collection of collections.
        /// </summary>
        /// <typeparam name="TFirst">Type of the elements of the first enumerable</typeparam>
        /// <typeparam name="TSecond">Type of the elements of the second enumerable</typeparam>
        /// <typeparam name="TResult">Type of the elements of the result</typeparam>
        /// <param name="first">First enumerable</param>
        /// <param name="second">Second enumerable</param>
        /// <param name="resultSelector">Function that maps the resulting elements</param>
        /// <returns>Joined enumerable</returns>
        public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second,
            Func<TFirst, TSecond, IEnumerable<TResult>> resultSelector)
            => Enumerable.Zip(first, second, resultSelector).SelectMany(a => a);

        /// <summary>
        /// Zips and creates an enumerable of value tuples.
        /// </summary>
        /// <typeparam name="TFirst">Type of the elements of the first enumerable</typeparam>
        /// <typeparam name="TSecond">Type of the elements of the second enumerable</typeparam>
        /// <param name="first">First enumerable</param>
        /// <param name="second">Second enumerable</param>
        /// <returns>An enumerable of value tuples</returns>
        public static IEnumerable<(TFirst, TSecond)> Zip<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second)
            => first.Zip(second, (f, s) => (f, s));

        /// <summary>
        /// Finds the item with the maximum value.
        /// </summary>
        /// <typeparam name="TSource">Type of the element</typeparam>
        /// <typeparam name="TKey">Type of the maximum value</typeparam>
        /// <param name="source">Enumerable to be searched from</param>
        /// <param name="selector">Function that computes the maximum value from an item</param>
        /// <param name="comparer">Comparer for the maximum value type</param>
        /// <returns>The item with the maximum value</returns>
        /// <exception cref="ArgumentNullException">Any argument is null</exception>
        /// <exception cref="InvalidOperationException">Sequence contains no elements</exception>
        /// <remarks>
        /// If the source is infinite, this function never returns.
        /// Also as opposed to regular <see cref="Enumerable.Max(IEnumerable{int}, Func{int, TResult})"/>, returns the first 
        /// found item with the maximum value, instead of the maximum value itself.
        /// </remarks>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            // Checked eagerly, since this method is not an iterator; the exceptions surface at the
            // call site.
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (selector == null)
                throw new ArgumentNullException(nameof(selector));
            if (comparer == null)
                throw new ArgumentNullException(nameof(comparer));

            using var enumerator = source.GetEnumerator();
            // An empty source has no meaningful maximum, so this throws rather than returning a
            // default.
            if (!enumerator.MoveNext())
                throw new InvalidOperationException("Sequence contains no elements");

            TSource maxItem = enumerator.Current;
            TKey maxValue = selector(maxItem);

            while (enumerator.MoveNext())
            {
                TSource item = enumerator.Current;
                TKey value = selector(item);

                // Strictly greater, so on ties the earliest item is kept.
                if (comparer.Compare(value, maxValue) > 0)
                {
                    maxItem = item;
                    maxValue = value;
                }
            }

            return maxItem;
        }

        /// <summary>
        /// Finds the item with the maximum value.
        /// </summary>
        /// <typeparam name="TSource">Type of the element</typeparam>
        /// <typeparam name="TKey">Type of the maximum value</typeparam>
        /// <param name="source">Enumerable to be searched from</param>
        /// <param name="selector">Function that computes the maximum value from an item</param>
        /// <returns>The item with the maximum value</returns>
        /// <exception cref="ArgumentNullException">Any argument is null</exception>
        /// <exception cref="InvalidOperationException">Sequence contains no elements</exception>
        /// <remarks>
        /// If the source is infinite, this function never returns.
        /// Also as opposed to regular <see cref="Enumerable.Max(IEnumerable{int}, Func{int, TResult})"/>, returns the first 
        /// found item with the maximum value, instead of the maximum value itself.
        /// </remarks>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            => source.MaxBy(selector, Comparer<TKey>.Default);

        /// <summary>
        /// Finds the item with the minimum value.
        /// </summary>
        /// <typeparam name="TSource">Type of the element</typeparam>
        /// <typeparam name="TKey">Type of the minimum value</typeparam>
        /// <param name="source">Enumerable to be searched from</param>
        /// <param name="selector">Function that computes the minimum value from an item</param>
        /// <param name="comparer">Comparer for the minimum value type</param>
        /// <returns>The item with the minimum value</returns>
        /// <exception cref="ArgumentNullException">Any argument is null</exception>
        /// <exception cref="InvalidOperationException">Sequence contains no elements</exception>
        /// <remarks>
        /// If the source is infinite, this function never returns.
        /// Also as opposed to regular <see cref="Enumerable.Min(IEnumerable{int}, Func{int, TResult})"/>, returns the first 
        /// found item with the minimum value, instead of the mimimum value itself.
        /// </remarks>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            // Checked eagerly, since this method is not an iterator; the exceptions surface at the
            // call site.
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (selector == null)
                throw new ArgumentNullException(nameof(selector));
            if (comparer == null)
                throw new ArgumentNullException(nameof(comparer));

            using var enumerator = source.GetEnumerator();
            // An empty source has no meaningful minimum, so this throws rather than returning a
            // default.
            if (!enumerator.MoveNext())
                throw new InvalidOperationException("Sequence contains no elements");

            TSource minItem = enumerator.Current;
            TKey minValue = selector(minItem);
            while (enumerator.MoveNext())
            {
                TSource item = enumerator.Current;
                TKey value = selector(item);

                // Strictly less, so on ties the earliest item is kept.
                if (comparer.Compare(value, minValue) < 0)
                {
                    minItem = item;
                    minValue = value;
                }
            }

            return minItem;
        }

        /// <summary>
        /// Finds the item with the minimum value.
        /// </summary>
        /// <typeparam name="TSource">Type of the element</typeparam>
        /// <typeparam name="TKey">Type of the minimum value</typeparam>
        /// <param name="source">Enumerable to be searched from</param>
        /// <param name="selector">Function that computes the minimum value from an item</param>
        /// <returns>The item with the minimum value</returns>
        /// <exception cref="ArgumentNullException">Any argument is null</exception>
        /// <exception cref="InvalidOperationException">Sequence contains no elements</exception>
        /// <remarks>
        /// If the source is infinite, this function never returns.
        /// Also as opposed to regular <see cref="Enumerable.Min(IEnumerable{int}, Func{int, TResult})"/>, returns the first 
        /// found item with the minimum value, instead of the mimimum value itself.
        /// </remarks>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            => source.MinBy(selector, Comparer<TKey>.Default);

        /// <summary>
        /// Determines whether all the elements of an enumerable are distinct under some equality comparison.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="list">Elements to check for distinctness</param>
        /// <param name="comparer">Equality comparer to compare items</param>
        /// <returns>True if all elements are distinct; otherwise, false</returns>
        public static bool AreDistinct<T>(this IEnumerable<T> list, IEqualityComparer<T> comparer)
        {
            var distinct = new HashSet<T>(comparer);
            // All stops at the first element that Add rejects as already present, so the scan ends
            // early on the first duplicate. An empty sequence counts as distinct.
            return list.All(distinct.Add);
        }

        /// <summary>
        /// Determines whether all the elements of an enumerable are distinct under the default equality comparison.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="list">Elements to check for distinctness</param>
        /// <returns>True if all elements are distinct; otherwise, false</returns>
        public static bool AreDistinct<T>(this IEnumerable<T> list)
            => list.AreDistinct(EqualityComparer<T>.Default);

        /// <summary>
        /// Determines whether all the elements of an enumerable are equal under some equality comparison.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="list">Elements to check for equality</param>
        /// <param name="comparer">Equality comparer to compare items</param>
        /// <returns>True if all elements are equal; otherwise, false</returns>
        public static bool AreEqual<T>(this IEnumerable<T> list, IEqualityComparer<T> comparer)
        {
            // Every element is compared against the first, so the result relies on the comparer
            // being transitive. Empty and single-element sequences count as equal.
            using var e = list.GetEnumerator();

            if (e.MoveNext())
            {
                T first = e.Current;
                while (e.MoveNext())
                {
                    if (!comparer.Equals(first, e.Current))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether all the elements of an enumerable are equal under the default equality comparison.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="list">Elements to check for equality</param>
        /// <returns>True if all elements are equal; otherwise, false</returns>
        public static bool AreEqual<T>(this IEnumerable<T> list) 
            => list.AreEqual(EqualityComparer<T>.Default);

        /// <summary>
        /// Finds all possible combinations allowed when choosing items from a list multiple times.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="choices">Possible options to choose from</param>
        /// <param name="count">How many times can options be selected</param>
        /// <returns>All possible combinations of various elements of <paramref name="count"/> length</returns>
        public static IEnumerable<T[]> Combine<T>(this IEnumerable<T> choices, int count)
        {
            // The base case is one empty combination, not zero combinations, so that each
            // recursive step has something to extend.
            if (count == 0)
                return new T[][] { new T[0] };

            // Each step prepends every choice to every shorter combination, giving |choices|^count
            // arrays. For example, choices {a,b} with count 2 give four arrays. The choices are
            // enumerated again at every level and for each combination. A negative count never
            // reaches zero and recurses until the stack overflows.
            return choices.Combine(count - 1).SelectMany(comb => choices.Select(choice => Enumerable.Concat(new T[] { choice }, comb).ToArray()));
        }

        /// <summary>
        /// Skips an item at the specified index.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="enumerable">Enumerable to find and skip the item</param>
        /// <param name="index">Index of the item to be skipped</param>
        /// <returns>Enumerable without the item</returns>
        public static IEnumerable<T> ExceptAt<T>(this IEnumerable<T> enumerable, int index)
        {
            int current = 0;

            foreach (T item in enumerable)
            {
                // A negative or out-of-range index skips nothing.
                if (current != index)
                    yield return item;
                current++;
            }
        }

        /// <summary>
        /// Transforms an enumerable of key-value -pairs into a dictionary.
        /// </summary>
        /// <typeparam name="TKey">Type of the keys</typeparam>
        /// <typeparam name="TValue">Type of the values</typeparam>
        /// <param name="enumerable">Enumerable to transform</param>
        /// <returns>A dictionary with the key-value -pairs</returns>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> enumerable)
            => enumerable.ToDictionary(item => item.Key, item => item.Value);

        /// <summary>
        /// Finds a unique name from a collection of strings with a desired base name.
        /// </summary>
        /// <param name="strings">Collection of names to be searched</param>
        /// <param name="desiredName">Desired base name</param>
        /// <param name="format">Format to append incremental number when name already exists in the collection</param>
        /// <param name="startingIndex">Starting index when appending for collisions</param>
        /// <param name="alwaysIncludeIndex">Should the name always include the incremental part, even for first iteration</param>
        /// <returns>A unique name</returns>
        public static string UniqueName(this IEnumerable<string> strings, string desiredName, string format = "{0}{1}", int startingIndex = 2, bool alwaysIncludeIndex = false)
        {
            // Built once up front, so each lookup is a hash check rather than a rescan. Matching
            // is case-sensitive under the default string comparer.
            HashSet<string> set = new HashSet<string>(strings);

            // With alwaysIncludeIndex the first candidate already uses startingIndex. That index
            // is not advanced here, so if that name is taken the loop retries the same name once
            // before moving on.
            string currentName = alwaysIncludeIndex ? string.Format(format, desiredName, startingIndex) : desiredName;

            while (true)
            {
                if (!set.Contains(currentName))
                    return currentName;
                else
                {
                    // With the defaults, "Item" that is already taken becomes "Item2", then
                    // "Item3", and so on. The format receives the base name as {0} and the counter
                    // as {1}.
                    currentName = string.Format(format, desiredName, startingIndex);
                    startingIndex++;
                }
            }
        }

        /// <summary>
        /// Generates an infinite sequence, starting from initial value, using a function that computes the next value.
        /// </summary>
        /// <typeparam name="T">Type of the iteration value</typeparam>
        /// <param name="start">Starting value</param>
        /// <param name="getNext">Function that takes the current iteration value and its zero-based index as parameters, and returns the next iteration value</param>
        /// <returns>Infinite sequence</returns>
        public static IEnumerable<T> Iterate<T>(this T start, Func<T, int, T> getNext)
        {
            int index = 0;

            while (true)
            {
                yield return start;
                // The index passed is the zero-based position of the value just yielded. The first
                // call receives (start, 0).
                start = getNext(start, index++);
            }
        }

        /// <summary>
        /// Generates an infinite sequence, starting from initial value, using a function that computes the next value.
        /// </summary>
        /// <typeparam name="T">Type of the iteration value</typeparam>
        /// <param name="start">Starting value</param>
        /// <param name="getNext">Function that takes the current iteration value as a parameter, and returns the next iteration value</param>
        /// <returns>Infinite sequence</returns>
        /// <remarks>This implementation does not keep track of index</remarks>
        public static IEnumerable<T> Iterate<T>(this T start, Func<T, T> getNext)
        {
            while (true)
            {
                yield return start;
                // Infinite; the caller must bound the sequence, for example with TakeWhile.
                start = getNext(start);
            }
        }

        /// <summary>
        /// Generates a finite sequence, starting from initial value, using a function that computes the next value.
        /// </summary>
        /// <typeparam name="T">Type of the iteration value</typeparam>
        /// <param name="start">Starting</param>
        /// <param name="getNext">Function that takes the current iteration value and its zero-based index as parameters, and returns the next iteration value</param>
        /// <param name="condition">Condition that checks whether or not the sequence should end</param>
        /// <returns>Finite sequence</returns>
        public static IEnumerable<T> Iterate<T>(this T start, Func<T, int, T> getNext, Func<T, int, bool> condition)
            => start.Iterate(getNext).TakeWhile(condition);

        /// <summary>
        /// Generates a finite sequence, starting from initial value, using a function that computes the next value.
        /// </summary>
        /// <typeparam name="T">Type of the iteration value</typeparam>
        /// <param name="start">Starting value</param>
        /// <param name="getNext">Function that takes the current iteration value as a parameter, and returns the next iteration value</param>
        /// <param name="condition">Condition that checks whether or not the sequence should end</param>
        /// <returns>Finite sequence</returns>
        /// <remarks>This implementation does not keep track of index</remarks>
        public static IEnumerable<T> Iterate<T>(this T start, Func<T, T> getNext, Func<T, bool> condition)
            => start.Iterate(getNext).TakeWhile(condition);

        /// <summary>
        /// Generates a sequence of pairs of items that occur side by side in an enumerable.
        /// </summary>
        /// <typeparam name="T">Type of the enumerable element</typeparam>
        /// <typeparam name="R">Result type of the selector</typeparam>
        /// <param name="enumerable">Enumerable to be searched</param>
        /// <param name="selector">Function that maps two elements onto some result</param>
        /// <returns>A sequence of pairs or single item depending on the size of the initial enumerable</returns>
        public static IEnumerable<R> Couples<T, R>(this IEnumerable<T> enumerable, Func<T, T, R> selector)
        {
            using var enumerator = enumerable.GetEnumerator();

            // Fewer than two elements produce no pairs. Each element after the first is paired
            // with its predecessor, so n elements give n - 1 results.
            if (enumerator.MoveNext()) // Move to first
            {
                T previous = enumerator.Current;

                while (enumerator.MoveNext()) // Move to second
                {
                    yield return selector(previous, enumerator.Current);

                    // Stored so the next step can pair it with the following element; each
                    // interior element appears in two pairs.
                    previous = enumerator.Current;
                }
            }
        }

        /// <summary>
        /// Generates a sequence of pairs of items that occur side by side in an enumerable.
        /// </summary>
        /// <typeparam name="T">Type of the enumerable element</typeparam>
        /// <param name="enumerable">Enumerable to be searched</param>
        /// <returns>A sequence of pairs or single item depending on the size of the initial enumerable</returns>
        public static IEnumerable<Tuple<T, T>> Couples<T>(this IEnumerable<T> enumerable)
            => enumerable.Couples((l, r) => Tuple.Create(l, r));
    }
}
