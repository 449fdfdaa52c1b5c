/*
 * Shows a read-only dictionary through a value-mapping function without copying it, and adds
 * helpers for lazy insertion and key/value deconstruction. DictionaryMap passes keys, counts and
 * lookups to the source and applies the map on every value read, so the map reruns on each access
 * and later changes to the source show through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
	public class DictionaryMap<K, S, T> : IReadOnlyDictionary<K, T>
	{
		readonly IReadOnlyDictionary<K, S> Source;
		readonly System.Func<S, T> Map;

		public IEnumerable<K> Keys => Source.Keys;

		public IEnumerable<T> Values => Source.Values.Select(Map);

		/// <summary>
		/// A missing key fails the way the source's indexer fails, before the map runs.
		/// </summary>
		public T this[K key] => Map(Source[key]);

		public int Count => Source.Count;

		public DictionaryMap(IReadOnlyDictionary<K, S> source, System.Func<S, T> map)
		{
			Source = source;
			Map = map;
		}

		public bool ContainsKey(K key) => Source.ContainsKey(key);

		public bool TryGetValue(K key, out T value)
		{
			S sourceValue;
			if (Source.TryGetValue(key, out sourceValue))
			{
				value = Map(sourceValue);
				return true;
			}
			value = default(T);
			return false;
		}

		public IEnumerator<KeyValuePair<K, T>> GetEnumerator() =>
			Source.Select(kvp => new KeyValuePair<K, T>(kvp.Key, Map(kvp.Value))).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public static class DictionaryExtensions
	{
		public static IReadOnlyDictionary<K, T> Map<K, S, T>(
			this IReadOnlyDictionary<K, S> source, System.Func<S, T> map) =>
			new DictionaryMap<K, S, T>(source, map);

		public static T GetOrSet<K, T>(this Dictionary<K, T> dictionary, K key, System.Func<T> create)
		{
			T value;
			// The create function runs only when the key is absent, and its result is both stored
			// and returned.
			if (!dictionary.TryGetValue(key, out value))
				dictionary[key] = value = create();
			return value;
		}

		public static void Deconstruct<T1, T2>(
			this KeyValuePair<T1, T2> pair, out T1 key, out T2 value)
		{
			key = pair.Key;
			value = pair.Value;
		}
	}
}
