/*
 * A CountableMap that computes each mapped item at most once per index. Results are stored in a
 * cache sized to the source's count at construction.
 */
using System;
using System.Diagnostics;
using System.Linq;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class MemoizingCountableMap<TSource, TResult> : CountableMap<TSource, TResult>
    {
        /// <summary>
        /// One cache is created per instance and captured in the delegate handed to the base, so
        /// the indexer and enumeration share stored results.
        /// </summary>
        public MemoizingCountableMap(
            ICountable<TSource> source,
            Func<TSource, int, TResult> map
        ) : base(source, MemoizingCountableMap<TSource, TResult>.MapAndMemoize(new CountableCache<TResult>(source.Count), map))
        {
        }
        
        /// <summary>
        /// The index picks the cache slot. The first read of index 2 calls map and stores the
        /// result, and later reads of index 2 return it without calling map again. An index at or
        /// beyond the construction-time count throws from the cache array.
        /// </summary>
        private static Func<TSource, int, TResult> MapAndMemoize(CountableCache<TResult> cache, Func<TSource, int, TResult> map)
            => (source, index) => 
                cache.GetOrSet(index, () => 
                    map(source, index)
                );
    }
}
