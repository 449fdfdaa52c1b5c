/*
 * A set that is always empty and never changes: it counts zero, contains nothing and enumerates
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// A set with no items that never changes.
    /// </summary>
    public class EmptyDisposableSet<T> : IDisposableSet<T>
    {
        public int Count => 0;

        /// <summary>
        /// Add and remove do nothing, so handlers are neither kept nor ever raised.
        /// </summary>
        public event SetChangedEventHandler SetChanged { add { } remove { } }

        public bool Contains(object item) => false;
        public IImmutableCollection<T> ToImmutable() => ImmutableCollection.Create<T>();
        public IEnumerator<T> GetEnumerator() => Enumerable.Empty<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        /// <summary>
        /// There is nothing to detach, so Dispose does nothing and may be called repeatedly.
        /// </summary>
        public void Dispose() { }
    }
}
