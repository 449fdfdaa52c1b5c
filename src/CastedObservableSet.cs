/*
 * Presents an IObservableSet<object> as a set of T without copying it. Every member forwards to
 * the wrapped source, and items are cast to T only as they are read. Handlers added to SetChanged
 * are attached to the source itself, so they receive the source's own, uncast event arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class CastedObservableSet<T>
        : IObservableSet<T>
    {
        private readonly IObservableSet<object> Source;

        public Int32 Count
        {
            get
            {
                return this.Source.Count;
            }
        }

        public event SetChangedEventHandler SetChanged
        {
            add
            {
                this.Source.SetChanged += value;
            }
            remove
            {
                this.Source.SetChanged -= value;
            }
        }

        public CastedObservableSet(IObservableSet<object> source)
        {
            this.Source = source;
        }

        public bool Contains(object item)
        {
            return this.Source.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerable.Cast casts lazily, so an item that is not a T throws InvalidCastException
            // when the enumerator reaches it, not when this method returns.
            return Enumerable.Cast<T>(this.Source).GetEnumerator();
        }

        public IImmutableCollection<T> ToImmutable()
        {
            return this.Source.ToImmutable().Select(s => (T)s);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Source.GetEnumerator();
        }
    }
}
