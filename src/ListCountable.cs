/*
 * Wraps a mutable IList as a countable and indexable view. Only the reference is stored, so reads
 * go straight to the list and later changes to it show through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class ListCountable<T> : ICountable<T>, IIndexable<T>
    {
        private readonly IList<T> _Source;
        
        public ListCountable(IList<T> source)
        {
            this._Source = source;
        }

        public T this[int index] => this._Source[index];

        public int Count => this._Source.Count;

        public IEnumerator<T> GetEnumerator() => this._Source.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this._Source.GetEnumerator();
    }
}
