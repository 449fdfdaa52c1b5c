/*
 * Joins an observable set with three caller-supplied edit actions into one IEditableSet<T>. Count,
 * Contains, enumeration, snapshots and SetChanged subscriptions all go to the wrapped set, while
 * Add, Remove and Replace only invoke the matching delegate. The wrapper keeps no items of its
 * own, so an edit shows up in reads only if its delegate changes the wrapped set.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public class EditableSet<T>
        : IEditableSet<T>
    {
        private readonly IObservableSet<T> Observable;
        private readonly Action<T> _Add;
        private readonly Action<T> _Remove;
        private readonly Action<T, T> _Replace;

        public Int32 Count
        {
            get
            {
                return this.Observable.Count;
            }
        }

        public EditableSet(IObservableSet<T> observableSet, Action<T> add, Action<T> remove, Action<T, T> replace)
        {
            // All four arguments are required. A null one throws ArgumentNullException naming that
            // argument, and the fields are never reassigned afterwards.
            this.Observable = observableSet ?? throw new ArgumentNullException(nameof(observableSet));
            this._Add = add ?? throw new ArgumentNullException(nameof(add));
            this._Remove = remove ?? throw new ArgumentNullException(nameof(remove));
            this._Replace = replace ?? throw new ArgumentNullException(nameof(replace));
        }

        public event SetChangedEventHandler SetChanged
        {
            add
            {
                this.Observable.SetChanged += value;
            }
            remove
            {
                this.Observable.SetChanged -= value;
            }
        }

        public bool Contains(object item)
        {
            return this.Observable.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.Observable.GetEnumerator();
        }

        public IImmutableCollection<T> ToImmutable()
        {
            return this.Observable.ToImmutable();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Observable.GetEnumerator();
        }

        public void Add(T item)
        {
            this._Add(item);
        }

        public void Remove(T item)
        {
            this._Remove(item);
        }

        public void Replace(T oldItem, T newItem)
        {
            this._Replace(oldItem, newItem);
        }
    }
}
