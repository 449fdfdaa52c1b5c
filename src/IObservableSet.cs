using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A set that raises SetChanged once per batch of changes.
    /// </summary>
    public interface IObservableSet<out T> : IEnumerable<T>
    {
        Int32 Count { get; }

        event SetChangedEventHandler SetChanged;

        bool Contains(Object item);

        IImmutableCollection<T> ToImmutable();
    }
}
