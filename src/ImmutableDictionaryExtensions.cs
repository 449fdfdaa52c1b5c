/*
 * Strict variants of immutable dictionary updates that raise ArgumentException where a plain call
 * would quietly change nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Utilities
{
	public static class ImmutableDictionaryExtensions
	{
		public static IImmutableDictionary<K, V> AddOrThrow<K, V>(this IImmutableDictionary<K, V> dictionary, K key, V value)
		{
			return dictionary.Add(key, value);
		}

		/// <summary>
		/// Removing an absent key returns a dictionary of the same size, so an unchanged Count
		/// signals the missing key.
		/// </summary>
		public static IImmutableDictionary<K, V> RemoveOrThrow<K, V>(this IImmutableDictionary<K, V> dictionary, K key)
		{
			var newDictionary = dictionary.Remove(key);
			if (dictionary.Count == newDictionary.Count)
			{
				throw new ArgumentException("Key does not exist in dictionary.");
			}
			return newDictionary;
		}

		public static IImmutableDictionary<K, V> ReplaceOrThrow<K, V>(this IImmutableDictionary<K, V> dictionary, K oldKey, K newKey, V newValue)
		{
			var newDictionary = dictionary.RemoveOrThrow(oldKey);
			return newDictionary.Add(newKey, newValue);
		}

		/// <summary>
		/// Moves the value stored under oldKey to newKey, throwing first if oldKey is absent.
		/// </summary>
		public static IImmutableDictionary<K, V> ReplaceOrThrow<K, V>(this IImmutableDictionary<K, V> dictionary, K oldKey, K newKey)
		{
			if(!dictionary.TryGetValue(oldKey, out V value))
			{
				throw new ArgumentException("Key does not exist in dictionary.");
			}
			return dictionary.Remove(oldKey).Add(newKey, value);
		}
	}
}
