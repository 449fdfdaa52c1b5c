/*
 * Keeps the set's content as an immutable hash set that is replaced, never mutated, and raises
 * SetChanged once for each batch of changes. Edits become change records handed to the inherited
 * AddChange and AddChanges. The ApplyChangeList override applies a batch in list order and then
 * raises one event that carries the content from before the batch together with the batch itself.
 * Count, Contains and enumeration read whichever immutable set is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Utilities
{
    public class ObservableSetBase<T>
        : TransactionManager<ISetChangeInfo<T>>
        , IObservableSet<T>
        where T : class
    {
        /// <summary>
        /// Replaced on each applied change; enumerators and snapshots taken earlier keep the
        /// instance they started with.
        /// </summary>
        private IImmutableSet<T> Set;
        public event SetChangedEventHandler SetChanged;

        public Int32 Count
        {
            get
            {
                return this.Set.Count;
            }
        }

        public ObservableSetBase(IEnumerable<T> items)
        {
            this.Set = ImmutableHashSet.Create<T>();
            // Union drops duplicates under the default equality comparer, so items [a, a, b] start
            // as {a, b}.
            this.Set = this.Set.Union(items);
        }

        public ObservableSetBase()
        {
            this.Set = ImmutableHashSet.Create<T>();
        }

        protected override void ApplyChangeList(IImmutableList<ISetChangeInfo<T>> changeList)
        {
            // An empty batch changes nothing and raises no event.
            if (changeList.Count > 0)
            {
                // Snapshot of the content before the batch, reported as the event's old items.
                var oldSet = this.Set;

                foreach (var change in changeList)
                {
                    // Each step assigns the field at once. If one of the OrThrow helpers throws
                    // partway through, the earlier changes of the batch stay applied and no event
                    // is raised.
                    change.Read(
                        newItem => this.Set = this.Set.AddOrThrow(newItem),
                        oldItem => this.Set = this.Set.RemoveOrThrow(oldItem),
                        (oldItem, newItem) => this.Set = this.Set.ReplaceOrThrow(oldItem, newItem));
                }

                this.OnSetChanged(new SetChangedEventArgs<T>(oldSet.AsCollection(), changeList.AsCollection()));
            }
        }

        protected virtual void OnSetChanged(SetChangedEventArgs<T> e)
        {
            this.SetChanged?.Invoke(this, e);
        }

        protected void Add(T item)
        {
            this.AddChange(SetChangeInfo.Add(item));
        }

        protected void AddRange(IEnumerable<T> items)
        {
            this.AddChanges(items.Select(SetChangeInfo.Add));
        }

        protected void Remove(T item)
        {
            this.AddChange(SetChangeInfo.Remove(item));
        }

        protected void RemoveRange(IEnumerable<T> items)
        {
            this.AddChanges(items.Select(SetChangeInfo.Remove));
        }

        protected void Replace(T oldItem, T newItem)
        {
            this.AddChange(SetChangeInfo.Replace(oldItem, newItem));
        }

        protected void ReplaceRange(IEnumerable<Tuple<T, T>> items)
        {
            this.AddChanges(items.Select(t => SetChangeInfo.Replace(t.Item1, t.Item2)));
        }

        public bool Contains(Object item)
        {
            // A null, or an object that is not a T, gives false without touching the set.
            var tItem = item as T;
            return tItem != null && this.Set.Contains(tItem);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.Set.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Set.GetEnumerator();
        }

        public IImmutableCollection<T> ToImmutable()
        {
            return this.Set.AsCollection();
        }
    }
}
