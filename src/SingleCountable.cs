/*
 * Holds exactly one value as a countable: Count is always 1, index 0 returns the value, and any
 * other index throws IndexOutOfRangeException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class SingleCountable<T> : ICountable<T>
    {
        private readonly T _Value;
        
        public T this[int index] => GetItem(index);

        public int Count => 1;
        
        public SingleCountable(T value)
        {
            this._Value = value;
        }
        
        private T GetItem(int index)
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return this._Value;
        }
        
        /// <summary>
        /// Each call creates its own enumerator, so separate loops over the same instance never
        /// share a position.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => new SingleCountableEnumerator<T>(this._Value);
        IEnumerator IEnumerable.GetEnumerator() => new SingleCountableEnumerator<T>(this._Value);
        
    }
}
