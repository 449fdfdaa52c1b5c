/*
 * Public editable observable set. Each edit wraps its items in change records and passes them to
 * the inherited AddChange or AddChanges without any locking, and the base class updates the
 * content and raises SetChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class ObservableSet<T>
        : ObservableSetBase<T>
        , IRangeEditableSet<T>
        where T : class
    {
        public ObservableSet() { }

        public ObservableSet(IEnumerable<T> items)
            : base(items)
        { }

        public void Add(T item)
        {
            // SetChangeInfo.Add rejects a null item with ArgumentNullException before anything is
            // queued.
            this.AddChange(SetChangeInfo.Add(item));
        }

        public void AddRange(IEnumerable<T> items)
        {
            this.AddChanges(items.Select(SetChangeInfo.Add));
        }

        public void Remove(T item)
        {
            this.AddChange(SetChangeInfo.Remove(item));
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            this.AddChanges(items.Select(SetChangeInfo.Remove));
        }

        public void Replace(T oldItem, T newItem)
        {
            this.AddChange(SetChangeInfo.Replace(oldItem, newItem));
        }

        public void ReplaceRange(IEnumerable<Tuple<T, T>> items)
        {
            this.AddChanges(items.Select(t => SetChangeInfo.Replace(t.Item1, t.Item2)));
        }

        public void Clear()
        {
            // Removes every current item by passing the set itself to RemoveRange.
            this.RemoveRange(this);
        }
    }
}
