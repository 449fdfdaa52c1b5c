/*
 * Wraps an IReadOnlyList as a countable and indexable view. Only the reference is stored, so every
 * read goes to the list and any change made through another reference shows through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class ReadOnlyListCountable<T> : ICountable<T>, IIndexable<T>
    {
        private readonly IReadOnlyList<T> _Source;

        public ReadOnlyListCountable(IReadOnlyList<T> source)
        {
            this._Source = source;
        }
        
        public T this[int index] => this._Source[index];

        public int Count => this._Source.Count;
        
        public IEnumerator<T> GetEnumerator() => this._Source.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this._Source.GetEnumerator();
    }
}
