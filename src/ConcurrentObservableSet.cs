/*
 * Serialises edits coming from several threads. Each public edit builds its change records and
 * hands them to the inherited AddChange or AddChanges while holding one private lock, so edits
 * reach the transaction manager one at a time. Reads such as Count, Contains and enumeration come
 * from ObservableSetBase and take no lock here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class ConcurrentObservableSet<T>
        : ObservableSetBase<T>
        , IRangeEditableSet<T>
        where T : class
    {
        /// <summary>
        /// The one lock object shared by every edit method; being private, it cannot be taken by
        /// code outside this class.
        /// </summary>
        private readonly Object Locker = new Object();

        public ConcurrentObservableSet(IEnumerable<T> items)
            : base(items)
        { }

        public ConcurrentObservableSet() { }

        public void Add(T item)
        {
            lock (this.Locker)
            {
                this.AddChange(SetChangeInfo.Add(item));
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (this.Locker)
            {
                this.AddChanges(items.Select(SetChangeInfo.Add));
            }
        }

        public void Remove(T item)
        {
            lock (this.Locker)
            {
                this.AddChange(SetChangeInfo.Remove(item));
            }
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            lock (this.Locker)
            {
                this.AddChanges(items.Select(SetChangeInfo.Remove));
            }
        }

        public void Replace(T oldItem, T newItem)
        {
            lock (this.Locker)
            {
                this.AddChange(SetChangeInfo.Replace(oldItem, newItem));
            }
        }

        public void ReplaceRange(IEnumerable<Tuple<T, T>> items)
        {
            lock (this.Locker)
            {
                this.AddChanges(items.Select(t => SetChangeInfo.Replace(t.Item1, t.Item2)));
            }
        }

        public void Clear()
        {
            // Passes the set itself as the items to remove. RemoveRange takes the lock, so Clear
            // needs no lock of its own.
            this.RemoveRange(this);
        }
    }
}
