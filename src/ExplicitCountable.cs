/*
 * Builds a countable from a fixed count and two caller-supplied functions, one for indexed reads
 * and one for creating enumerators. Nothing ties the three together, so the caller must keep them
 * consistent.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Utilities
{
    public class ExplicitCountable<T> : ICountable<T>
    {
        public readonly int _Count;
        public readonly Func<int, T> _GetItem;
        public readonly Func<IEnumerator<T>> _GetEnumerator;
        
        public int Count => this._Count;
        
        public T this[int index] => this._GetItem(index);

        public ExplicitCountable(int count, Func<int, T> getItem, Func<IEnumerator<T>> getEnumerator)
		{
            this._Count = count;
            this._GetItem = getItem;
            this._GetEnumerator = getEnumerator;
        }
        
        /// <summary>
        /// The factory is called on every GetEnumerator call. Repeated enumeration therefore
        /// depends on the factory handing out a fresh enumerator each time.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => this._GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this._GetEnumerator();
    }
}
