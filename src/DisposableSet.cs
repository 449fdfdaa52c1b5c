using System;
using System.Collections;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A produced view of a shared set: reads and events come from the set, and Dispose detaches
    /// this view only, leaving the set to its other users.
    /// </summary>
    public class DisposableSet<T> : IDisposableSet<T>
    {
        private readonly IObservableSet<T> Set;
        private bool Disposed = false;

        public int Count => this.Set.Count;

        public event SetChangedEventHandler SetChanged;

        public DisposableSet(IObservableSet<T> set)
        {
            this.Set = set;
            this.Set.SetChanged += this.Set_SetChanged;
        }

        private void Set_SetChanged(object sender, ISetChangedEventArgs e) => this.SetChanged?.Invoke(this, e);

        public bool Contains(object item) => this.Set.Contains(item);
        public IImmutableCollection<T> ToImmutable() => this.Set.ToImmutable();
        public IEnumerator<T> GetEnumerator() => this.Set.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.Set.GetEnumerator();

        public void Dispose()
        {
            if (!this.Disposed)
            {
                this.Disposed = true;
                this.Set.SetChanged -= this.Set_SetChanged;
            }
        }
    }
}
