/*
 * One change within a set batch: its mode and its untyped old and new items.
 */
using System;

namespace Utilities
{
    public interface ISetChangeInfo
    {
        SetChangedMode Mode { get; }
        Object OldItem { get; }
        Object NewItem { get; }
    }
}
