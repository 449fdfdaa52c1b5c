/*
 * Wraps an indexable source as a countable by forwarding the indexer and Count, and builds
 * enumeration from indexed reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class CountableIndexable<T> : ICountable<T>, IIndexable<T>
    {
        private readonly IIndexable<T> Source;
        
        public T this[int index] => this.Source[index];
        public int Count => this.Source.Count;
        
        public CountableIndexable(IIndexable<T> source)
        {
            this.Source = source;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Count is read once when enumeration starts. The loop then reads indices 0 up to that
            // starting count, whatever the source does afterwards.
            int count = this.Source.Count;
            for (int index = 0; index < count; index++)
                yield return this.Source[index];
        }
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
