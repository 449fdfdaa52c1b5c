/*
 * Event data: the items held before the batch, and the list of changes.
 */
using System;

namespace Utilities
{
    public interface ISetChangedEventArgs
    {
        IImmutableCollection<Object> OldItems { get; }
        IImmutableCollection<ISetChangeInfo> Changes { get; }
    }
}
