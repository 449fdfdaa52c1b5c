/*
 * A CountableZip that computes each combined item at most once per index. Results are cached in an
 * array sized to the shorter source count.
 */
using System;
using System.Diagnostics;
using System.Linq;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class MemoizingCountableZip<TLeft, TRight, TResult> : CountableZip<TLeft, TRight, TResult>
    {
        /// <summary>
        /// Both source counts are read here to size the cache, so they are fetched at construction
        /// rather than on first use of Count.
        /// </summary>
        public MemoizingCountableZip(
            ICountable<TLeft> left,
            ICountable<TRight> right,
            Func<TLeft, TRight, int, TResult> selector
        ) : base(left, right, MemoizingCountableZip<TLeft, TRight, TResult>.MapAndMemoize(new CountableCache<TResult>(Math.Min(left.Count, right.Count)), selector))
        {
        }
        
        /// <summary>
        /// Caches by index only. For example, a first read of index 1 runs selector and stores the
        /// result, and later reads of index 1 return it even if the sources' items at 1 have since
        /// changed.
        /// </summary>
        private static Func<TLeft, TRight, int, TResult> MapAndMemoize(CountableCache<TResult> cache, Func<TLeft, TRight, int, TResult> selector)
            => (left, right, index) => 
                cache.GetOrSet(index, () => 
                    selector(left, right, index)
                );
    }
}
