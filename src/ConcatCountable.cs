/*
 * Presents two countables as one sequence, with the left items first and then the right, without
 * copying either. Both indexing and Count read the sources' current counts on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class ConcatCountable<T> : ICountable<T>
    {
        private readonly ICountable<T> _Left;
        private readonly ICountable<T> _Right;
        
        public T this[int index] => GetItem(index);
        public int Count => this._Left.Count + this._Right.Count;
        
        public ConcatCountable(ICountable<T> left, ICountable<T> right)
        {
            this._Left = left;
            this._Right = right;
        }
        private T GetItem(int index)
        {
            // Indices below the left count read from the left and the rest are shifted down into
            // the right. For example, with a left count of 3, index 4 reads right[1]. A negative
            // index goes to the left source and an index past the end goes to the right, so the
            // source's own indexer decides what happens.
            if (index < this._Left.Count)
                return this._Left[index];
            return this._Right[index - this._Left.Count];
        }
        public IEnumerator<T> GetEnumerator() => Enumerable.Concat(this._Left, this._Right).GetEnumerator();
	    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
