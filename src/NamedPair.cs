/*
 * Name-value pairs and string-keyed dictionaries built on them. StringDictionary wraps a
 * Dictionary<string, T> and enumerates its entries as new NamedPair objects. NestedDictionary
 * keeps a StringDictionary for each outer name to give two-key lookup, and creates inner
 * dictionaries on the first write. The static NamedPair class converts between pairs, key-value
 * pairs and dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    [System.Diagnostics.DebuggerDisplay("{Name}:{Value}")]
    public class NamedPair<T> : INamedPair<T>, IComparable
    {
        private readonly string _Name;
        private readonly T _Value;

        public string Name => _Name;
        public T Value => _Value;

        public NamedPair(string name, T value)
        {
            this._Name = name;
            this._Value = value;
        }

        public override string ToString() => _Name;

        /// <summary>
        /// An object that isn't an INamedPair&lt;T&gt; compares as equal (0); otherwise pairs are
        /// ordered by Name with string.CompareTo, which is culture-sensitive and throws if this
        /// Name is null.
        /// </summary>
        public int CompareTo(object obj)
        {
            var np = obj as INamedPair<T>;
            if (np == null)
                return 0;
            return this.Name.CompareTo(np.Name);
        }
    }

    public class NamedPairByNameComparer<T> : IComparer<INamedPair<T>>
    {
        /// <summary>
        /// Same name ordering as NamedPair.CompareTo, for INamedPair values of any implementation.
        /// </summary>
        public int Compare(INamedPair<T> x, INamedPair<T> y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }

    public class StringDictionary<T> : IStringDictionary<T>
    {
        private readonly Dictionary<string, T> Source;

        public T this[string name]
        {
            // Reading a missing name throws KeyNotFoundException; writing adds or replaces,
            // whereas Add throws on a duplicate name.
            get { return Source[name]; }
            set { Source[name] = value; }
        }

        /// <summary>
        /// The dictionary is used directly, not copied, so changes made through the wrapper or the
        /// original show in both.
        /// </summary>
        public StringDictionary(Dictionary<string, T> source)
        {
            this.Source = source;
        }

        public StringDictionary() : this(new Dictionary<string, T>())
        {

        }

        public void Add(string name, T value) => Source.Add(name, value);
        public bool ContainsName(string name) => Source.ContainsKey(name);
        public bool Remove(string name) => Source.Remove(name);
        public IMaybe<T> TryGetValue(string name) => Source.TryGetValue(name);

        /// <summary>
        /// Each enumeration creates new NamedPair objects from the current entries.
        /// </summary>
        public IEnumerator<INamedPair<T>> GetEnumerator() => Source.Select(kvp => NamedPair.Create(kvp.Key, kvp.Value)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NestedDictionary<T> : StringDictionary<IStringDictionary<T>>
    {
        public T this[string left, string right]
        {
            // Both levels must exist for a read; a missing outer or inner name throws.
            get { return this[left][right]; }
            set { SetValue(left, right, value); }
        }

        public NestedDictionary(Dictionary<string, IStringDictionary<T>> source) : base(source)
        {

        }

        public NestedDictionary()
        {
        }

        private void SetValue(string left, string right, T value)
        {
            // If left has no inner dictionary yet, the fallback stores a new empty one under left;
            // the assignment's value is that new dictionary, which then receives the value.
            var leftDictionary = this.TryGetValue(left).Else(() => this[left] = new StringDictionary<T>());
            leftDictionary[right] = value;
        }
    }

    public static class NamedPair
    {
        public static IStringDictionary<T> AsStringDictionary<T>(this Dictionary<string, T> source)
        {
            return new StringDictionary<T>(source);
        }

        public static IStringDictionary<T> ToStringDictionary<T>(this IEnumerable<INamedPair<T>> namedPairList)
        {
            // Input that is already a string dictionary is returned as is; otherwise the entries
            // are copied into a new Dictionary, where a repeated name throws ArgumentException.
            var existing = namedPairList as IStringDictionary<T>;
            if (existing != null) return existing;
            return new StringDictionary<T>(namedPairList.ToDictionary(np => np.Name, np => np.Value));
        }

        public static Dictionary<string, T> ToDictionary<T>(this IEnumerable<INamedPair<T>> source)
        {
            return source.ToDictionary(pair => pair.Name, pair => pair.Value);
        }

        public static IEnumerable<INamedPair<TResult>> ToNamedPairs<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, string> nameSelector, Func<TSource, TResult> valueSelector)
        {
            return source.Select(item => new NamedPair<TResult>(nameSelector(item), valueSelector(item)));
        }

        public static IEnumerable<INamedPair<T>> ToNamedPairs<T>(this IEnumerable<KeyValuePair<string, T>> source)
        {
            // Because of yield, nothing is read until the result is enumerated.
            foreach (var kvp in source)
                yield return Create(kvp.Key, kvp.Value);
        }

        public static IEnumerable<KeyValuePair<string, T>> ToKeyValuePairs<T>(this IEnumerable<INamedPair<T>> namedPairs)
        {
            return namedPairs.Select(np => new KeyValuePair<string, T>(np.Name, np.Value));
        }

        public static IEnumerable<INamedPair<T>> ZipToPairs<T>(this IEnumerable<string> first, IEnumerable<T> second)
        {
            // Zip stops at the end of the shorter sequence, so extra names or values are dropped.
            return first.Zip(second, (name, value) => new NamedPair<T>(name, value));
        }

        public static ICountable<string> Names<T>(this ICountable<INamedPair<T>> pairs)
        {
            return pairs.SelectLazy(pair => pair.Name);
        }

        public static ICountable<T> Values<T>(this ICountable<INamedPair<T>> pairs)
        {
            return pairs.SelectLazy(p => p.Value);
        }

        public static IEnumerable<string> Names(this IEnumerable<INamedPair<object>> pairs)
        {
            return pairs.Select(pair => pair.Name);
        }

        public static IEnumerable<T> Values<T>(this IEnumerable<INamedPair<T>> pairs)
        {
            return pairs.Select(p => p.Value);
        }

        public static INamedPair<T> Create<T>(string name, T value)
        {
            return new NamedPair<T>(name, value);
        }

        public static IEnumerable<INamedPair<T>> SelectValue<S, T>(this IEnumerable<INamedPair<S>> pairs, Func<S, T> selector)
        {
            return pairs.Select(pair => Create(pair.Name, selector(pair.Value)));
        }
    }
}
