/*
 * Base for countable views derived from another countable. Subclasses supply item lookup and
 * count, and the base routes the public indexer, Count and both enumerators to them. The default
 * enumeration reads items by index from 0 up to the count, and subclasses may override it with a
 * more direct walk.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public abstract class SubCountable<S, T> : ICountable<T>, IIndexable<T>
    {
        protected readonly ICountable<S> Source;
        
        public SubCountable(ICountable<S> source)
        {
            Source = source;
        }

        public T this[int index] => GetItem(index);
        public int Count => GetCount();

        protected abstract T GetItem(int index);
        protected abstract int GetCount();
        
        IEnumerator IEnumerable.GetEnumerator() => Enumerate();
        public IEnumerator<T> GetEnumerator() => Enumerate();

        protected virtual IEnumerator<T> Enumerate()
        {
            // The count is taken once before the loop, so items are yielded up to the count seen
            // when enumeration started.
            int length = GetCount();
            for (int i = 0; i < length; i++)
                yield return GetItem(i);
        }
    }
}
