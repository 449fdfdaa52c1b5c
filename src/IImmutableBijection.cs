/*
 * An immutable one-to-one map, readable from either side through one dictionary per direction.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Utilities
{
    /// <summary>
    /// Immutable one-to-one map; every edit returns a new bijection.
    /// </summary>
    public interface IImmutableBijection<TLeft, TRight> : IEnumerable<KeyValuePair<TLeft, TRight>>
    {
        IImmutableDictionary<TLeft, TRight> LeftToRight { get; }
        IImmutableDictionary<TRight, TLeft> RightToLeft { get; }
        int Count { get; }
        IEnumerable<TLeft> Lefts { get; }
        IEnumerable<TRight> Rights { get; }
        /// <summary>
        /// Takes a left key and returns its right partner.
        /// </summary>
        TRight this[TLeft key] { get; }

        /// <summary>
        /// Mirror swaps the sides, so the lookups run the other way.
        /// </summary>
        IImmutableBijection<TRight, TLeft> Mirror();
        IImmutableBijection<TLeft, TRight> Add(TLeft key, TRight value);
        IImmutableBijection<TLeft, TRight> AddRange(IEnumerable<KeyValuePair<TLeft, TRight>> pairs);
        /// <summary>
        /// Removal can go by a key on either side, and each edit returns a new bijection.
        /// </summary>
        IImmutableBijection<TLeft, TRight> RemoveByLeft(TLeft key);
        IImmutableBijection<TLeft, TRight> RemoveByRight(TRight key);
        IImmutableBijection<TLeft, TRight> SetRight(TLeft key, TRight value);
        IImmutableBijection<TLeft, TRight> SetLeft(TRight key, TLeft value);
    }
}
