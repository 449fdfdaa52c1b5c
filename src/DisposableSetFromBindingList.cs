/*
 * Turns a BindingList<T> into a set that raises SetChanged for its list events. Older is an
 * immutable snapshot kept in step with the live list's positions. Each handled event is described
 * against the pre-change snapshot, and only then is the snapshot updated, so ToImmutable returns
 * the state the last handled event reached. Dispose only detaches the handler; the binding list
 * stays with its caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;

using static Utilities.ImmutableCollection;

namespace Utilities
{
    public class DisposableSetFromBindingList<T> : IDisposableSet<T> where T : class
    {
        private readonly BindingList<T> Newer;
        public int Count => Newer.Count;
        private IImmutableList<T> Older;

        public event SetChangedEventHandler SetChanged;

        public DisposableSetFromBindingList(BindingList<T> bindingList)
        {
            Newer = bindingList;
            Older = ImmutableList.Create<T>().AddRange(Newer);

            Newer.ListChanged += Source_ListChanged;
        }

        /// <summary>
        /// BindingList raises its events after changing, so Newer already holds the new state; a
        /// removed or replaced item can only be read from Older at the index the event reports.
        /// </summary>
        private void Source_ListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    OnSetChanged(new SetChangedEventArgs<T>(
                        Older.AsCollection(), 
                        SetChangeInfo.Add(Newer[e.NewIndex])));
                    // The snapshot is read by position for changes and deletes, so the item goes
                    // where the list put it.
                    Older = Older.Insert(e.NewIndex, Newer[e.NewIndex]);
                    break;
                // A notification for the same instance, such as one raised by an item's own
                // property change, compares equal and raises nothing, but the slot is still
                // overwritten so the snapshot tracks a replaced reference.
                case ListChangedType.ItemChanged:
                    T oldItem = Older[e.NewIndex];
                    T newItem = Newer[e.NewIndex];
                    if (!EqualityComparer<T>.Default.Equals(oldItem, newItem))
                    {
                        OnSetChanged(new SetChangedEventArgs<T>(
                            Older.AsCollection(), 
                            SetChangeInfo.Replace(oldItem, newItem)));
                    }
                    Older = Older.SetItem(e.NewIndex, newItem);
                    break;
                case ListChangedType.ItemDeleted:
                    OnSetChanged(new SetChangedEventArgs<T>(
                        Older.AsCollection(), 
                        SetChangeInfo.Remove(Older[e.NewIndex])));
                    Older = Older.RemoveAt(e.NewIndex);
                    break;
                // A reset carries no detail, so it is reported as removing every old item and
                // adding every current one; an item present in both appears as a removal and an
                // addition.
                case ListChangedType.Reset:
                    OnSetChanged(new SetChangedEventArgs<T>(
                        Older.AsCollection(),
                        ImmutableCollection.Concat(
                            Older.AsCollection().Select(item => SetChangeInfo.Remove(item)),
                            Newer.ToImmutableCollection().Select(item => SetChangeInfo.Add(item)))));
                    Older = ImmutableList.Create<T>().AddRange(Newer);
                    break;
                // A move changes only positions, so no set event is raised and the snapshot is
                // left as it was.
                case ListChangedType.ItemMoved:
                default:
                    break;
            }
        }

        private void OnSetChanged(ISetChangedEventArgs<T> e) => this.SetChanged?.Invoke(this, e);

        /// <summary>
        /// Checks the live list, unlike ToImmutable, which returns the snapshot; an argument that
        /// is not a T is reported as not contained.
        /// </summary>
        public bool Contains(object item)
        {
            return item is T tItem && Newer.Contains(tItem);
        }

        public IImmutableCollection<T> ToImmutable() => Older.AsCollection();

        public IEnumerator<T> GetEnumerator() => Newer.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Newer.GetEnumerator();
        public void Dispose()
        {
            Newer.ListChanged -= Source_ListChanged;
        }
    }
}
