/*
 * A countable with no items: Count is always zero, any index throws IndexOutOfRangeException, and
 * enumeration ends at once.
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
    public class EmptyCountable<T> : ICountable<T>
    {
        public T this[int index] => throw new IndexOutOfRangeException();
        
        public int Count => 0;
        
        public IEnumerator<T> GetEnumerator() => Enumerable.Empty<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Enumerable.Empty<T>().GetEnumerator();
    }
}
