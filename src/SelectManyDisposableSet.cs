using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// Produces the source set and, for each of its items, the selected inner set, and shows the
    /// inner sets' items as one set. An outer item added or removed passes on as the addition or
    /// removal of its inner items; changes inside an inner set are forwarded as they are.
    /// </summary>
    internal class SelectManyDisposableSet<S, T> : IDisposableSet<T> where T : class
    {
        private readonly IDisposableSet<S> Source;
        private readonly Func<S, ISourceSet<T>> Selector;
        private readonly bool OneToOneIsReplace;
        /// <summary>
        /// The inner set produced for each outer item, with the handler that forwards its changes.
        /// </summary>
        private readonly Dictionary<S, (IDisposableSet<T> Set, SetChangedEventHandler Handler)> Inners
            = new Dictionary<S, (IDisposableSet<T> Set, SetChangedEventHandler Handler)>();
        private bool Disposed = false;

        public event SetChangedEventHandler SetChanged;

        public int Count => this.Inners.Values.Sum(inner => inner.Set.Count);

        public SelectManyDisposableSet(ISourceSet<S> source, Func<S, ISourceSet<T>> selector, bool oneToOneIsReplace)
        {
            this.Selector = selector;
            this.OneToOneIsReplace = oneToOneIsReplace;
            this.Source = source.Produce();
            foreach (var item in this.Source)
            {
                this.AddInner(item);
            }
            this.Source.SetChanged += this.Source_SetChanged;
        }

        private IDisposableSet<T> AddInner(S item)
        {
            var set = this.Selector(item).Produce();
            SetChangedEventHandler handler = (sender, e) => this.Inner_SetChanged(set, (ISetChangedEventArgs<T>)e);
            set.SetChanged += handler;
            this.Inners.Add(item, (set, handler));
            return set;
        }

        /// <summary>
        /// Returns the items the inner set held, read before it is disposed.
        /// </summary>
        private IImmutableCollection<T> RemoveInner(S item)
        {
            var inner = this.Inners[item];
            this.Inners.Remove(item);
            inner.Set.SetChanged -= inner.Handler;
            var items = inner.Set.ToImmutable();
            inner.Set.Dispose();
            return items;
        }

        /// <summary>
        /// With oneToOneIsReplace and one item on each side, the change is one Replace; the same
        /// item on both sides is no change at all.
        /// </summary>
        private IEnumerable<ISetChangeInfo<T>> ReplaceInner(S oldItem, S newItem)
        {
            var oldItems = this.RemoveInner(oldItem);
            var newItems = this.AddInner(newItem).ToImmutable();
            if (this.OneToOneIsReplace && oldItems.Count == 1 && newItems.Count == 1)
            {
                var (oldValue, newValue) = (oldItems.Single(), newItems.Single());
                return ReferenceEquals(oldValue, newValue)
                    ? Enumerable.Empty<ISetChangeInfo<T>>()
                    : Enumerables.Unit(SetChangeInfo.Replace(oldValue, newValue));
            }
            return oldItems.Select(SetChangeInfo.Remove).Concat(newItems.Select(SetChangeInfo.Add));
        }

        private void Source_SetChanged(object sender, ISetChangedEventArgs e)
        {
            // The inner sets have not changed yet, so the current items are the old ones.
            var oldItems = this.ToImmutable();
            var changes = new List<ISetChangeInfo<T>>();
            foreach (var change in ((ISetChangedEventArgs<S>)e).Changes)
            {
                change.Read(
                    newItem => changes.AddRange(this.AddInner(newItem).Select(SetChangeInfo.Add)),
                    oldItem => changes.AddRange(this.RemoveInner(oldItem).Select(SetChangeInfo.Remove)),
                    (oldItem, newItem) => changes.AddRange(this.ReplaceInner(oldItem, newItem)));
            }
            this.OnSetChanged(oldItems, changes);
        }

        /// <summary>
        /// The other inner sets are unchanged, and the changed one tells its own old items.
        /// </summary>
        private void Inner_SetChanged(IDisposableSet<T> set, ISetChangedEventArgs<T> e)
        {
            var oldItems = this.Inners.Values
                .Where(inner => inner.Set != set)
                .SelectMany(inner => inner.Set)
                .Concat(e.OldItems)
                .ToImmutableCollection();
            this.OnSetChanged(oldItems, e.Changes);
        }

        /// <summary>
        /// A batch that changes nothing here, such as an item a Where drops, raises no event.
        /// </summary>
        private void OnSetChanged(IImmutableCollection<T> oldItems, IEnumerable<ISetChangeInfo<T>> changes)
        {
            var changeCollection = changes.ToImmutableCollection();
            if (changeCollection.Count > 0)
            {
                this.SetChanged?.Invoke(this, new SetChangedEventArgs<T>(oldItems, changeCollection));
            }
        }

        public bool Contains(object item) => this.Inners.Values.Any(inner => inner.Set.Contains(item));
        public IImmutableCollection<T> ToImmutable() => this.ToImmutableCollection();
        public IEnumerator<T> GetEnumerator() => this.Inners.Values.SelectMany(inner => inner.Set).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        public void Dispose()
        {
            if (!this.Disposed)
            {
                this.Disposed = true;
                this.Source.SetChanged -= this.Source_SetChanged;
                this.Source.Dispose();
                foreach (var item in this.Inners.Keys.ToList())
                {
                    this.RemoveInner(item);
                }
            }
        }
    }
}
