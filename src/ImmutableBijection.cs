/*
 * Keeps a one-to-one mapping between left and right values as a pair of immutable dictionaries,
 * one per direction, holding the same pairs mirrored. Every change builds new dictionaries and
 * wraps them through the private constructor, so an existing instance never changes, and the two
 * sides stay in step only because each operation updates both. The public constructor checks
 * uniqueness on both sides with the given comparers, and Mirror swaps the sides without copying.
 * The static extension class adds lookups, defaults, Maybe results and factory methods on top of
 * the interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Utilities
{
	public class ImmutableBijection<TLeft, TRight> : IImmutableBijection<TLeft, TRight>
	{
		/// <summary>
		/// Shared empty instance with the default comparers; Create&lt;TLeft, TRight&gt;() returns
		/// it, so custom comparers need the comparer overloads.
		/// </summary>
		public static readonly ImmutableBijection<TLeft, TRight> Empty
			= new ImmutableBijection<TLeft, TRight>(ImmutableDictionary<TLeft, TRight>.Empty, ImmutableDictionary<TRight, TLeft>.Empty);

		/// <summary>
		/// Forward map; its Count, Keys and enumeration order stand for the whole bijection.
		/// </summary>
		private readonly IImmutableDictionary<TLeft, TRight> _LeftToRight;
		/// <summary>
		/// Reverse map holding each pair of the forward map with key and value swapped.
		/// </summary>
		private readonly IImmutableDictionary<TRight, TLeft> _RightToLeft;


		public IImmutableDictionary<TLeft, TRight> LeftToRight => _LeftToRight;
		public IImmutableDictionary<TRight, TLeft> RightToLeft => _RightToLeft;
		public int Count => _LeftToRight.Count;
		public IEnumerable<TLeft> Lefts => _LeftToRight.Keys;
		public IEnumerable<TRight> Rights => _RightToLeft.Keys;

		/// <summary>
		/// Looks up by left key only; a missing key throws from the dictionary indexer.
		/// </summary>
		public TRight this[TLeft key] => _LeftToRight[key];

		/// <summary>
		/// Stores both maps as given without checking that they mirror each other, so callers must
		/// pass matching pairs.
		/// </summary>
		private ImmutableBijection(IImmutableDictionary<TLeft, TRight> leftToRight, IImmutableDictionary<TRight, TLeft> rightToLeft)
		{
			_LeftToRight = leftToRight;
			_RightToLeft = rightToLeft;
		}

		/// <summary>
		/// Builds the left map first so duplicate left keys are caught, then builds the right map
		/// from it so duplicate right values are caught. A repeated identical pair is accepted, but
		/// a key repeated with a different partner throws. For example, (1, "a") and (2, "a") pass
		/// the left pass and fail the right one with the right-to-left message.
		/// </summary>
		public ImmutableBijection(IEnumerable<KeyValuePair<TLeft, TRight>> keyValuePairs, IEqualityComparer<TLeft> leftComparer, IEqualityComparer<TRight> rightComparer)
		{
			ImmutableDictionary<TLeft, TRight>.Builder leftToRightBuilder
				= ImmutableDictionary.CreateBuilder<TLeft, TRight>(leftComparer);
			ImmutableDictionary<TRight, TLeft>.Builder rightToLeftBuilder
				= ImmutableDictionary.CreateBuilder<TRight, TLeft>(rightComparer);

			try
			{
				leftToRightBuilder.AddRange(keyValuePairs);
			}
			catch(ArgumentException ex)
			{
				throw new ArgumentException("One or more keys already exist on left to right.", ex);
			}

			try
			{
				rightToLeftBuilder.AddRange(leftToRightBuilder.Select(kvp => new KeyValuePair<TRight, TLeft>(kvp.Value, kvp.Key)));
			}
			catch(ArgumentException ex)
			{
				throw new ArgumentException("One or more keys already exist on right to left.", ex);
			}

			// Refilling the left map from the right one leaves both holding exactly the same
			// pairs, so Count, taken from the left side, matches the right side.
			leftToRightBuilder.Clear();
			leftToRightBuilder.AddRange(rightToLeftBuilder.Select(kvp => new KeyValuePair<TLeft, TRight>(kvp.Value, kvp.Key)));

			_LeftToRight = leftToRightBuilder.ToImmutable();
			_RightToLeft = rightToLeftBuilder.ToImmutable();
		}

		/// <summary>
		/// Generic over its own type parameters so Mirror can build the swapped type through the
		/// private constructor.
		/// </summary>
		static ImmutableBijection<TL, TR> Create<TL, TR>(IImmutableDictionary<TL, TR> leftToRight, IImmutableDictionary<TR, TL> rightToLeft)
		{
			return new ImmutableBijection<TL, TR>(leftToRight, rightToLeft);
		}

		/// <summary>
		/// Returns the same two maps with their roles swapped, so for {1↔a} the mirror maps a to 1.
		/// </summary>
		public IImmutableBijection<TRight, TLeft> Mirror()
		{
			return ImmutableBijection<TLeft, TRight>.Create(RightToLeft, LeftToRight);
		}

		/// <summary>
		/// Adds to the left map first; if the right add then fails, the new left map is dropped and
		/// this instance is untouched. Both failures surface as a plain Exception wrapping the
		/// dictionary's ArgumentException.
		/// </summary>
		public IImmutableBijection<TLeft, TRight> Add(TLeft key, TRight value)
		{
			IImmutableDictionary<TLeft, TRight> leftToRight;
			IImmutableDictionary<TRight, TLeft> rightToLeft;

			try
			{
				leftToRight = _LeftToRight.Add(key, value);
			}
			catch(ArgumentException ex)
			{
				throw new Exception("Key already exists in left to right dictionary.", ex);
			}

			try
			{
				rightToLeft = _RightToLeft.Add(value, key);
			}
			catch(ArgumentException ex)
			{
				throw new Exception("Key already exists in right to left dictionary.", ex);
			}

			return ImmutableBijection<TLeft, TRight>.Create(leftToRight, rightToLeft);
		}

		/// <summary>
		/// pairs is enumerated once for each side, so a lazy sequence is evaluated twice and must
		/// yield the same pairs both times.
		/// </summary>
		public IImmutableBijection<TLeft, TRight> AddRange(IEnumerable<KeyValuePair<TLeft, TRight>> pairs)
		{
			IImmutableDictionary<TLeft, TRight> leftToRight;
			IImmutableDictionary<TRight, TLeft> rightToLeft;

			try
			{
				leftToRight = _LeftToRight.AddRange(pairs);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("One of the keys already exists in left to right dictionary.", ex);
			}

			try
			{
				rightToLeft = _RightToLeft.AddRange(pairs.Select(p => new KeyValuePair<TRight, TLeft>(p.Value, p.Key)));
			}
			catch (ArgumentException ex)
			{
				throw new Exception("One of the keys already exists in right to left dictionary.", ex);
			}

			return ImmutableBijection<TLeft, TRight>.Create(leftToRight, rightToLeft);
		}

		/// <summary>
		/// Finds the partner through the left map and removes the pair from both maps; an absent
		/// key returns this same instance.
		/// </summary>
		public IImmutableBijection<TLeft, TRight> RemoveByLeft(TLeft key)
		{
			if (_LeftToRight.TryGetValue(key, out TRight value))
			{
				return ImmutableBijection<TLeft, TRight>.Create(_LeftToRight.Remove(key), _RightToLeft.Remove(value));
			}
			else
			{
				return this;
			}
		}

		/// <summary>
		/// Same as RemoveByLeft, starting from the right map.
		/// </summary>
		public IImmutableBijection<TLeft, TRight> RemoveByRight(TRight key)
		{
			if (_RightToLeft.TryGetValue(key, out TLeft value))
			{
				return ImmutableBijection<TLeft, TRight>.Create(_LeftToRight.Remove(value), _RightToLeft.Remove(key));
			}
			else
			{
				return this;
			}
		}

		/// <summary>
		/// Removes any pair for the left key, then calls Add, so the new right value must not
		/// belong to another left key. With {1↔a, 2↔b}, SetRight(1, b) drops 1↔a, then the
		/// right-to-left add finds b already mapped to 2 and throws.
		/// </summary>
		public IImmutableBijection<TLeft, TRight> SetRight(TLeft key, TRight value)
		{
			if (_LeftToRight.TryGetValue(key, out TRight existingValue))
			{
				return ImmutableBijection<TLeft, TRight>.Create(_LeftToRight.Remove(key), _RightToLeft.Remove(existingValue))
					.Add(key, value);
			}
			else
			{
				return this.Add(key, value);
			}
		}

		/// <summary>
		/// Same as SetRight with the sides swapped: drops the pair for the right key, then adds
		/// (value, key) in left-right order.
		/// </summary>
		public IImmutableBijection<TLeft, TRight> SetLeft(TRight key, TLeft value)
		{
			if (_RightToLeft.TryGetValue(key, out TLeft existingValue))
			{
				return ImmutableBijection<TLeft, TRight>.Create(_LeftToRight.Remove(existingValue), _RightToLeft.Remove(key))
					.Add(value, key);
			}
			else
			{
				return this.Add(value, key);
			}
		}

		/// <summary>
		/// Yields pairs oriented left to right, in the left map's order.
		/// </summary>
		public IEnumerator<KeyValuePair<TLeft, TRight>> GetEnumerator()
		{
			return _LeftToRight.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _LeftToRight.GetEnumerator();
		}
	}

	/// <summary>
	/// Factories and extension methods built only on the interface's two dictionaries and its
	/// indexer.
	/// </summary>
	public static class ImmutableBijection
	{
		public static IImmutableBijection<TLeft, TRight> Create<TLeft, TRight>()
		{
			return ImmutableBijection<TLeft, TRight>.Empty;
		}

		/// <summary>
		/// Goes through the checking constructor with an empty sequence so the new maps carry the
		/// given comparers.
		/// </summary>
		public static IImmutableBijection<TLeft, TRight> Create<TLeft, TRight>(IEqualityComparer<TLeft> leftComparer, IEqualityComparer<TRight> rightComparer)
		{
			return new ImmutableBijection<TLeft, TRight>(Enumerable.Empty<KeyValuePair<TLeft, TRight>>(), leftComparer, rightComparer);
		}

		/// <summary>
		/// A pair counts only if the left map holds it and the right map holds it reversed.
		/// </summary>
		public static bool Contains<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, KeyValuePair<TLeft, TRight> pair)
		{
			return bijection.LeftToRight.Contains(pair) && bijection.RightToLeft.Contains(pair.Value, pair.Key);
		}

		/// <summary>
		/// Returns the stored left key that the comparer treats as equal to equalKey, which can
		/// differ from it, such as in letter case under a case-insensitive comparer.
		/// </summary>
		public static bool TryGetLeftKey<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TLeft equalKey, out TLeft actualKey)
		{
			return bijection.LeftToRight.TryGetKey(equalKey, out actualKey);
		}

		public static bool TryGetRightKey<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TRight equalKey, out TRight actualKey)
		{
			return bijection.RightToLeft.TryGetKey(equalKey, out actualKey);
		}

		public static bool ContainsLeft<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TLeft key)
		{
			return bijection.LeftToRight.ContainsKey(key);
		}

		public static bool ContainsRight<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TRight key)
		{
			return bijection.RightToLeft.ContainsKey(key);
		}

		public static bool TryGetRight<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TLeft key, out TRight value)
		{
			return bijection.LeftToRight.TryGetValue(key, out value);
		}

		public static bool TryGetLeft<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TRight key, out TLeft value)
		{
			return bijection.RightToLeft.TryGetValue(key, out value);
		}

		public static TRight GetRight<TRight, TLeft>(this IImmutableBijection<TLeft, TRight> bijection, TLeft key)
		{
			return bijection[key];
		}

		public static TLeft GetLeft<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TRight key)
		{
			return bijection.RightToLeft[key];
		}

		public static bool Contains<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TLeft left, TRight right)
		{
			return bijection.Contains(new KeyValuePair<TLeft, TRight>(left, right));
		}

		/// <summary>
		/// Falls back only when the key is absent; a stored pair whose right value is the default
		/// still returns that stored value.
		/// </summary>
		public static TRight GetRightOrDefault<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TLeft key, TRight defaultValue)
		{
			return bijection.TryGetRight(key, out TRight value) ? value : defaultValue;
		}

		public static TRight GetRightOrDefault<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TLeft key)
		{
			return GetRightOrDefault(bijection, key, default(TRight));
		}

		public static TLeft GetLeftOrDefault<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TRight key, TLeft defaultValue)
		{
			return bijection.TryGetLeft(key, out TLeft value) ? value : defaultValue;
		}

		public static TLeft GetRightOrDefault<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TRight key)
		{
			return GetLeftOrDefault(bijection, key, default(TLeft));
		}

		/// <summary>
		/// Turns the out-parameter lookup into Just or Nothing.
		/// </summary>
		public static IMaybe<TRight> MaybeRight<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TLeft key)
		{
			if(bijection.TryGetRight(key, out TRight value))
			{
				return Maybe.Just(value);
			}
			else
			{
				return Maybe.Nothing<TRight>();
			}
		}

		public static IMaybe<TLeft> MaybeLeft<TLeft, TRight>(this IImmutableBijection<TLeft, TRight> bijection, TRight key)
		{
			if (bijection.TryGetLeft(key, out TLeft value))
			{
				return Maybe.Just(value);
			}
			else
			{
				return Maybe.Nothing<TLeft>();
			}
		}

		public static IImmutableBijection<TLeft, TRight> ToImmutableBijection<TLeft, TRight>(
			this IEnumerable<KeyValuePair<TLeft, TRight>> source, IEqualityComparer<TLeft> leftComparar, IEqualityComparer<TRight> rightComparer)
		{
			return new ImmutableBijection<TLeft, TRight>(source, leftComparar, rightComparer);
		}

		public static IImmutableBijection<TLeft, TRight> ToImmutableBijection<TLeft, TRight>(
			this IEnumerable<KeyValuePair<TLeft, TRight>> source)
		{
			return new ImmutableBijection<TLeft, TRight>(source, EqualityComparer<TLeft>.Default, EqualityComparer<TRight>.Default);
		}

		/// <summary>
		/// Selectors run lazily, once per item, while the constructor enumerates the source, so
		/// they should be pure.
		/// </summary>
		public static IImmutableBijection<TLeft, TRight> ToImmutableBijection<TSource, TLeft, TRight>(
			this IEnumerable<TSource> source, Func<TSource, TLeft> leftSelector, Func<TSource, TRight> rightSelector, IEqualityComparer<TLeft> leftComparar, IEqualityComparer<TRight> rightComparer)
		{
			return new ImmutableBijection<TLeft, TRight>(
				source.Select(s => new KeyValuePair<TLeft, TRight>(leftSelector(s), rightSelector(s))), leftComparar, rightComparer);
		}

		public static IImmutableBijection<TLeft, TRight> ToImmutableBijection<TSource, TLeft, TRight>(
			this IEnumerable<TSource> source, Func<TSource, TLeft> leftSelector, Func<TSource, TRight> rightSelector)
		{
			// Uses the default comparers for both sides.
			return new ImmutableBijection<TLeft, TRight>(
				source.Select(s => new KeyValuePair<TLeft, TRight>(leftSelector(s), rightSelector(s))), EqualityComparer<TLeft>.Default, EqualityComparer<TRight>.Default);
		}
	}
}
