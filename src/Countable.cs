/*
 * Builds and composes read-only indexed sequences (ICountable<T>) whose Count is known up front.
 * Most operators return wrapper objects that read through to their source on each index or
 * enumeration, for example SelectLazy, Segment, LazyConcat, Reverse and Replace. SelectEager and
 * Eager instead run the source once and copy the results into an array, and SelectAndCache and
 * ZipAndCache hand the source to the MemoizingCountable types. Swap and Step are built by stacking
 * two ReplacedCountable layers on the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public static class Countable<T>
    {
        /// <summary>
        /// One shared empty instance per element type; Countable.Empty&lt;T&gt;() returns this same
        /// object.
        /// </summary>
        public static readonly ICountable<T> Empty = new EmptyCountable<T>();
    }

    public static class Countable
    {
        public static ICountable<T> Create<T>(Int32 count, Func<Int32, T> getItem, Func<IEnumerator<T>> getEnumerator)
        {
            return new ExplicitCountable<T>(count, getItem, getEnumerator);
        }

        public static ICountable<T> Create<T>(Int32 count, Func<Int32, T> getItem)
        {
            // The query is built once and captured, and a negative count makes Enumerable.Range
            // throw here. Each call of the enumerator delegate starts a fresh enumeration that
            // calls getItem again for every index from 0 to count - 1.
            var enumerable = Enumerable.Range(0, count).Select(getItem);
            return new ExplicitCountable<T>(count, getItem, () => enumerable.GetEnumerator());
        }

        public static ICountable<T> Empty<T>()
        {
            return Countable<T>.Empty;
        }

        public static ICountable<T> Unit<T>(T value)
        {
            return new SingleCountable<T>(value);
        }

        public static ICountable<T> Units<T>(params T[] values)
        {
            return new ListCountable<T>(values);
        }

        public static ICountable<Int32> Range(Int32 start, Int32 count)
        {
            return new RangeCountable(start, count);
        }

        public static ICountable<T> Repeat<T>(T value, Int32 count)
        {
            return new RepeatCountable<T>(value, count);
        }

        public static ICountable<TResult> SelectLazy<TSource, TResult>(this ICountable<TSource> countable, Func<TSource, Int32, TResult> map)
        {
            return new CountableMap<TSource, TResult>(countable, map);
        }

        public static ICountable<TResult> SelectLazy<TSource, TResult>(this ICountable<TSource> countable, Func<TSource, TResult> map)
        {
            // Adapts the one-argument map to the indexed form by ignoring the index.
            return new CountableMap<TSource, TResult>(countable, (source, index) => map(source));
        }

        public static ICountable<TResult> SelectEager<TSource, TResult>(this ICountable<TSource> countable, Func<TSource, TResult> map)
        {
            // The array is sized from Count before enumerating, so the enumerator is expected to
            // yield exactly Count items.
            TResult[] array = new TResult[countable.Count];
            Int32 index = 0;
            // Here map runs once per item, in enumeration order.
            foreach (var item in countable)
            {
                array[index] = map(item);
                index++;
            }

            return array.AsCountable();
        }

        public static ICountable<TResult> SelectEager<TSource, TResult>(this ICountable<TSource> countable, Func<TSource, Int32, TResult> map)
        {
            TResult[] array = new TResult[countable.Count];
            Int32 index = 0;
            foreach (var item in countable)
            {
                // The index passed to map is the item's position in enumeration order, 0 for the
                // first item.
                array[index] = map(item, index);
                index++;
            }

            return array.AsCountable();
        }

        public static ICountable<TResult> SelectAndCache<TSource, TResult>(this ICountable<TSource> countable, Func<TSource, Int32, TResult> map)
        {
            return new MemoizingCountableMap<TSource, TResult>(countable, map);
        }

        public static ICountable<TResult> SelectAndCache<TSource, TResult>(this ICountable<TSource> countable, Func<TSource, TResult> map)
        {
            return new MemoizingCountableMap<TSource, TResult>(countable, (source, index) => map(source));
        }

        public static ICountable<TResult> ZipAndCache<TLeft, TRight, TResult>(this ICountable<TLeft> left, ICountable<TRight> right, Func<TLeft, TRight, Int32, TResult> selector)
        {
            return new MemoizingCountableZip<TLeft, TRight, TResult>(left, right, selector);
        }

        public static ICountable<TResult> ZipAndCache<TLeft, TRight, TResult>(this ICountable<TLeft> left, ICountable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return new MemoizingCountableZip<TLeft, TRight, TResult>(left, right, (l, r, i) => selector(l, r));
        }

        public static ICountable<T> Segment<T>(this ICountable<T> countable, Int32 offset, Int32 count)
        {
            return new CountableSegment<T>(countable, offset, count);
        }

        public static ICountable<T> Segment<T>(this ICountable<T> countable, Int32 offset)
        {
            // The segment runs to the end of the source: with Count 10 and offset 3 it covers 7
            // items, source indexes 3 to 9.
            return new CountableSegment<T>(countable, offset, countable.Count - offset);
        }

        public static ICountable<T> LazyConcat<T>(this ICountable<T> left, ICountable<T> right)
        {
            return new ConcatCountable<T>(left, right);
        }

        public static ICountable<T> Append<T>(this ICountable<T> countable, T item)
        {
            return new ConcatCountable<T>(countable, Countable.Unit(item));
        }

        public static ICountable<T> Prepend<T>(this ICountable<T> countable, T item)
        {
            return new ConcatCountable<T>(Countable.Unit(item), countable);
        }

        public static ICountable<T> Cast<T>(this ICountable<Object> source)
        {
            return source.SelectLazy(s => (T)s);
        }

        public static ICountable<T> Reverse<T>(this ICountable<T> source)
        {
            return new ReversedCountable<T>(source);
        }

        public static ICountable<T> Replace<T>(this ICountable<T> source, Int32 index, T value)
        {
            return new ReplacedCountable<T>(source, index, value);
        }

        public static ICountable<T> Swap<T>(this ICountable<T> source, Int32 index1, Int32 index2)
        {
            // Equal indexes return the source unchanged, without any range check.
            if (index1 == index2)
            {
                return source;
            }

            // Both items are read before either replacement, so each ends up at the other's index;
            // for example, [a, b, c] swapped at indexes 0 and 2 reads as [c, b, a].
            var item1 = source[index1];
            var item2 = source[index2];

            return source.Replace(index1, item2).Replace(index2, item1);
        }

        /// <summary>
        /// Swaps with the neighbour; at the first or last index the neighbour is out of range and
        /// reading it throws.
        /// </summary>
        public static ICountable<T> Step<T>(this ICountable<T> source, Int32 index, Boolean forward)
        {
            return source.Swap(index, forward ? index + 1 : index - 1);
        }

        public static T First<T>(this ICountable<T> countable)
        {
            return countable[0];
        }

        public static T Last<T>(this ICountable<T> countable)
        {
            return countable[countable.Count - 1];
        }

        public static Int32 LastIndex<T>(this ICountable<T> countable)
        {
            // Gives -1 for an empty countable, the same value IndexOf uses for "not found".
            return countable.Count - 1;
        }

        public static Int32 IndexOf<T>(this ICountable<T> countable, T item, IEqualityComparer<T> comparer)
        {
            // Linear scan through the indexer, re-reading Count on each pass. It returns the first
            // matching index, or -1 when nothing matches or the countable is empty.
            for (Int32 i = 0; i < countable.Count; i++)
            {
                if (comparer.Equals(countable[i], item))
                {
                    return i;
                }
            }

            return -1;
        }

        public static Int32 IndexOf<T>(this ICountable<T> countable, T item)
        {
            return countable.IndexOf(item, EqualityComparer<T>.Default);
        }

        public static Boolean HasIndex<T>(this ICountable<T> countable, Int32 index)
        {
            return index >= 0 && index < countable.Count;
        }

        public static T GetOrDefault<T>(this ICountable<T> countable, Int32 index)
        {
            // A negative index, or one at or past Count, yields default(T) without touching the
            // indexer; with Count 3, indexes -1 and 3 both return default.
            if (index >= countable.Count || index < 0)
            {
                return default(T);
            }
            else
            {
                return countable[index];
            }
        }

        public static IMaybe<T> GetOrNothing<T>(this ICountable<T> countable, Int32 index)
        {
            // Unlike GetOrDefault, a stored default value comes back as Just(default), so a caller
            // can tell it apart from an out-of-range index.
            if (index < countable.Count && index >= 0)
            {
                return Maybe.Just(countable[index]);
            }

            return Maybe.Nothing<T>();
        }

        public static ICountable<T> Eager<T>(this ICountable<T> countable)
        {
            // Copies the current items into an array once, so later reads no longer go through the
            // source's wrappers.
            T[] array = new T[countable.Count];
            Int32 index = 0;
            foreach (var item in countable)
            {
                array[index] = item;
                index++;
            }

            // An array matches the IReadOnlyList<T> overload of AsCountable, which is more
            // specific than the IEnumerable<T> one, so the array is wrapped in
            // ReadOnlyListCountable.
            return array.AsCountable();
        }

        public static ICountable<T> ToCountable<T>(this IEnumerable<T> source)
        {
            // Always takes a fresh List snapshot, even when the source is already a countable or a
            // list.
            return source.ToList().AsCountable();
        }

        public static ICountable<T> AsCountable<T>(this IReadOnlyList<T> source)
        {
            return new ReadOnlyListCountable<T>(source);
        }

        public static ICountable<T> AsCountable<T>(this IEnumerable<T> source)
        {
            // Returns the same instance when the source already is a countable, passes an IList<T>
            // itself to ListCountable, and copies anything else into a new List.
            var countable = source as ICountable<T>;
            if (countable != null)
            {
                return countable;
            }

            var list = source as IList<T>;
            if (list != null)
            {
                return new ListCountable<T>(list);
            }

            return new ListCountable<T>(source.ToList());
        }

        public static IReadOnlyList<T> AsReadOnlyList<T>(this ICountable<T> countable)
        {
            return new CountableReadOnlyList<T>(countable);
        }
    }
}
