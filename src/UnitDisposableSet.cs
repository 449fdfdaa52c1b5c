/*
 * Wraps one fixed value as a disposable set whose count is always one and whose event never fires.
 */
using System.Collections;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A set of one item that never changes.
    /// </summary>
    public class UnitDisposableSet<T> : IDisposableSet<T>
    {
        private readonly T Value;

        public int Count => 1;

        public event SetChangedEventHandler SetChanged { add { } remove { } }

        public UnitDisposableSet(T value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Membership uses T's default equality, and anything that is not a T, null included, is
        /// never contained.
        /// </summary>
        public bool Contains(object item) => item is T tItem && EqualityComparer<T>.Default.Equals(tItem, this.Value);
        public IImmutableCollection<T> ToImmutable() => ImmutableCollection.Create(this.Value);
        public IEnumerator<T> GetEnumerator() => Enumerables.Unit(this.Value).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        /// <summary>
        /// Nothing is subscribed or held, so Dispose does nothing.
        /// </summary>
        public void Dispose() { }
    }
}
