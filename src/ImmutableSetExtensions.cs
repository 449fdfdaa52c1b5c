/*
 * Strict add, remove and replace for immutable sets, detecting a call that changed nothing by
 * comparing counts before and after.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Utilities
{
	public static class ImmutableSetExtensions
	{
		public static IImmutableSet<T> AddOrThrow<T>(this IImmutableSet<T> set, T item)
		{
			var newSet = set.Add(item);
			if(set.Count == newSet.Count)
			{
				throw new ArgumentException("Item already exists in set.");
			}
			return newSet;
		}

		public static IImmutableSet<T> RemoveOrThrow<T>(this IImmutableSet<T> set, T item)
		{
			var newSet = set.Remove(item);
			if (set.Count == newSet.Count)
			{
				throw new ArgumentException("Item does not exist in set.");
			}
			return newSet;
		}

		/// <summary>
		/// Removes before adding, so replacing an item with itself succeeds; if newItem is already
		/// present the add throws, and the input set stays unchanged.
		/// </summary>
		public static IImmutableSet<T> ReplaceOrThrow<T>(this IImmutableSet<T> set, T oldItem, T newItem)
		{
			var newSet = set.RemoveOrThrow(oldItem);
			return newSet.AddOrThrow(newItem);
		}
	}
}
