/*
 * Holds at most one lazily computed result per index in a fixed-size array, so a getter runs only
 * the first time an index is requested.
 */
using System;


namespace Utilities
{
    class CountableCache<T>
    {
        private readonly MemoizedValue<T>[] Cache;

        
        public CountableCache(int length) => this.Cache = new MemoizedValue<T>[length];


        public T GetOrSet(int index, Func<T> getter)
        {
            // Taking a ref to the slot makes the assignment below write into the array itself
            // rather than into a copy of the struct. An index outside 0..length-1 throws from the
            // array access.
            ref MemoizedValue<T> value = ref this.Cache[index];

            if (!value.HasValue)
                value = new MemoizedValue<T>(true, getter());

            return value.Value;
        }


        /// <summary>
        /// The HasValue flag tells an uncomputed slot apart from one whose computed result is a
        /// default value such as null or 0.
        /// </summary>
        private struct MemoizedValue<T1>
        {
            public bool HasValue;
            public readonly T1 Value;

            public MemoizedValue(bool hasValue, T1 value)
            {
                this.HasValue = hasValue;
                this.Value = value;
            }
        }
    }
}
