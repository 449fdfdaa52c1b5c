/*
 * An editable set with batch edits: add, remove or replace many items at once, or clear it.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public interface IRangeEditableSet<T> : IEditableSet<T>
    {
        void AddRange(IEnumerable<T> items);
        void RemoveRange(IEnumerable<T> items);
        void ReplaceRange(IEnumerable<Tuple<T, T>> items);
        void Clear();
    }
}
