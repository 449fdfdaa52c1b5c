/*
 * Mirrors a set produced from an ISourceSet into a BindingList<T>, optionally kept in comparer
 * order, so binding consumers can use it. The constructor produces a private set, copies its items
 * into TargetList and subscribes to both. Each SetChanged from the set is applied to TargetList as
 * inserts, removals or replacements, which the list reports through ListChanged, and then the same
 * set event is raised again. On the non-generic list interfaces, every mutating member throws
 * NotSupportedException and the rest delegate to the inner list. Dispose detaches both handlers
 * and disposes the produced set, which this object owns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Utilities
{
    internal class BindingListSet<T> : IDisposableList<T>
    {
        /// <summary>
        /// Produced for this instance alone in the constructor and released by Dispose.
        /// </summary>
        private readonly IDisposableSet<T> SourceSet;
        private readonly BindingList<T> TargetList;
        /// <summary>
        /// The same object as TargetList, typed as IBindingList so that the explicitly implemented
        /// members of BindingList&lt;T&gt;, such as ApplySort and Find, can be called through it.
        /// </summary>
        private readonly IBindingList BindingList;
        /// <summary>
        /// When null, items keep their arrival order and new ones are appended; otherwise every
        /// insert keeps TargetList sorted by it.
        /// </summary>
        private readonly IComparer<T> Comparer;

        public event SetChangedEventHandler SetChanged;

        public event ListChangedEventHandler ListChanged;

        public T this[int index] => this.TargetList[index];

        public int Count => this.TargetList.Count;

        public BindingListSet(ISourceSet<T> sourceSet, IComparer<T> comparer)
        {
            this.SourceSet = sourceSet.Produce();
            this.Comparer = comparer;
            // OrderBy is a stable sort, so items that compare equal keep the set's enumeration
            // order in the initial copy.
            TargetList = new BindingList<T>((comparer != null ? this.SourceSet.OrderBy(t => t, comparer) : (IEnumerable<T>)this.SourceSet).ToList());
            BindingList = TargetList;
            this.SourceSet.SetChanged += this.SourceSet_SetChanged;
            TargetList.ListChanged += this.TargetList_ListChanged;
        }

        // Event invokers
        private void OnSetChanged(ISetChangedEventArgs e) => this.SetChanged?.Invoke(this, e);
        private void OnListChanged(ListChangedEventArgs e) => this.ListChanged?.Invoke(this, e);

        // Event handlers
        private void TargetList_ListChanged(object sender, ListChangedEventArgs e) => OnListChanged(e);
        private void SourceSet_SetChanged(object sender, ISetChangedEventArgs e)
        {
            // The cast requires the source to raise ISetChangedEventArgs<T>; a non-generic
            // argument would throw InvalidCastException here.
            foreach (var change in ((ISetChangedEventArgs<T>)e).Changes)
            {
                // The three callbacks route additions, removals and replacements; removal needs no
                // ordering step because deleting an element leaves a sorted list sorted.
                change.Read(
                    newItem => this.Add(newItem),
                    oldItem => this.TargetList.Remove(oldItem),
                    (oldItem, newItem) => this.Replace(oldItem, newItem));
            }
            // Raised only after every change has been applied, so SetChanged listeners already see
            // the updated list, while ListChanged has fired once per list step.
            OnSetChanged(e);
        }
        private void Add(T newItem)
        {
            if (Comparer != null)
            {
                TargetList.SortedInsert(newItem, Comparer);
            }
            else
            {
                TargetList.Add(newItem);
            }
        }
        /// <summary>
        /// Replaces in place when the new item still fits between its neighbours, which raises one
        /// ItemChanged; otherwise it removes and reinserts, raising ItemDeleted then ItemAdded.
        /// Example with [2, 5, 9]: replacing 5 by 7 passes both checks (2 &lt;= 7, 9 &gt;= 7) and
        /// stays at index 1; replacing 5 by 10 fails 9 &gt;= 10, so 5 is removed and 10 is inserted
        /// at index 2, giving [2, 9, 10].
        /// </summary>
        private void Replace(T oldItem, T newItem)
        {
            int oldIndex = this.TargetList.IndexOf(oldItem);
            if (Comparer != null)
            {
                if (BeforeIsSmaller(oldIndex, newItem) && AfterIsBigger(oldIndex, newItem))
                {
                    this.TargetList[oldIndex] = newItem;
                }
                else
                {
                    this.TargetList.RemoveAt(oldIndex);
                    this.TargetList.SortedInsert(newItem, Comparer);
                }
            }
            else
            {
                this.TargetList[oldIndex] = newItem;
            }
        }
        /// <summary>
        /// True when there is no predecessor or the predecessor is not greater than newItem; ties
        /// count as fitting, so an equal neighbour does not force a move.
        /// </summary>
        private bool BeforeIsSmaller(int itemIndex, T newItem)
        {
            return itemIndex == 0
                || Comparer.Compare(this.TargetList[itemIndex - 1], newItem) <= 0;
        }
        private bool AfterIsBigger(int itemIndex, T newItem)
        {
            return itemIndex == TargetList.Count - 1
                || Comparer.Compare(this.TargetList[itemIndex + 1], newItem) >= 0;
        }

        // Public Methods
        IEnumerator IEnumerable.GetEnumerator() => TargetList.GetEnumerator();
        public IEnumerator<T> GetEnumerator() => TargetList.GetEnumerator();
        /// <summary>
        /// Returns the source set's snapshot, not anything derived from TargetList.
        /// </summary>
        public IImmutableCollection<T> ToImmutable() => SourceSet.ToImmutable();
        /// <summary>
        /// Membership is answered by the source set, which holds the same items as TargetList once
        /// each change has been applied.
        /// </summary>
        public bool Contains(object item) => this.SourceSet.Contains(item);
        public int IndexOf(T value) => this.TargetList.IndexOf(value);
        public void CopyTo(T[] array, int index) => this.TargetList.CopyTo(array, index);
        /// <summary>
        /// Unhooks before disposing the set so no further change reaches this object; TargetList
        /// itself is left readable.
        /// </summary>
        public void Dispose()
        {
            TargetList.ListChanged -= TargetList_ListChanged;
            this.SourceSet.SetChanged -= this.SourceSet_SetChanged;
            this.SourceSet.Dispose();
        }

        // BindingListWrapper


        bool IBindingList.AllowEdit => false;

        /// <summary>
        /// Together with AllowEdit, these flags tell binding controls not to offer editing, adding
        /// or removing; the list changes only when the source set does.
        /// </summary>
        bool IBindingList.AllowNew => false;

        bool IBindingList.AllowRemove => false;

        bool IBindingList.IsSorted => BindingList.IsSorted;

        ListSortDirection IBindingList.SortDirection => BindingList.SortDirection;

        PropertyDescriptor IBindingList.SortProperty => BindingList.SortProperty;

        bool IBindingList.SupportsChangeNotification => BindingList.SupportsChangeNotification;

        bool IBindingList.SupportsSearching => BindingList.SupportsSearching;

        bool IBindingList.SupportsSorting => BindingList.SupportsSorting;

        void IBindingList.AddIndex(PropertyDescriptor property) => BindingList.AddIndex(property);
        object IBindingList.AddNew() => throw new NotSupportedException();
        /// <summary>
        /// The inner list is a plain BindingList&lt;T&gt;, whose base sort and find support throw
        /// NotSupportedException, so calls routed here throw too.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => BindingList.ApplySort(property, direction);
        int IBindingList.Find(PropertyDescriptor property, object key) => BindingList.Find(property, key);
        void IBindingList.RemoveIndex(PropertyDescriptor property) => BindingList.RemoveIndex(property);
        void IBindingList.RemoveSort() => BindingList.RemoveSort();

        object IList.this[int index]
        {
            get => this.TargetList[index];
            // Writes are refused like the other IList mutators, while reads go straight to
            // TargetList.
            set => throw new NotSupportedException();
        }

        bool IList.IsFixedSize => BindingList.IsFixedSize;

        bool IList.IsReadOnly => BindingList.IsReadOnly;

        int IList.Add(object value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        int IList.IndexOf(object value) => BindingList.IndexOf(value);
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();

        bool ICollection.IsSynchronized => BindingList.IsSynchronized;

        object ICollection.SyncRoot => BindingList.SyncRoot;

        void ICollection.CopyTo(Array array, int index) => BindingList.CopyTo(array, index);
    }
}
