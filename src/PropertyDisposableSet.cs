/*
 * Presents one observable property as a set that holds at most one item, with null meaning empty.
 * The subscription made in the constructor turns each value transition into a set event: null to a
 * value is an addition, a value to null is a removal, and a value to another value is a
 * replacement. Each event is paired with the collection as it stood before the change. Count,
 * Contains, enumeration and ToImmutable read the property's current value at call time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

using static Utilities.ImmutableCollection;

namespace Utilities
{
    public class PropertyDisposableSet<T> : IDisposableSet<T> where T : class
    {
        public int Count => Source.Value == null ? 0 : 1;
        private bool Disposed = false;
        private readonly IDisposable Subscription;
        private readonly IPropertySource<T> Source;

        public PropertyDisposableSet(IPropertySource<T> source)
        {
            Source = source;
            Subscription = Source.SubscribeToChanges(changeInfo =>
            {
                // Equal values are already filtered out by SubscribeToChanges, so this only skips a
                // first value that is null.
                if (changeInfo.Old != changeInfo.New)
                {
                    if (changeInfo.Old == null)
                    {
                        // The prior state is empty because the old value was null.
                        OnSetChanged(new SetChangedEventArgs<T>(
                            Create<T>(), 
                            SetChangeInfo.Add(changeInfo.New)));
                    }
                    else if (changeInfo.New == null)
                    {
                        OnSetChanged(new SetChangedEventArgs<T>(
                            Create(changeInfo.Old),
                            SetChangeInfo.Remove(changeInfo.Old)));
                    }
                    else
                    {
                        OnSetChanged(new SetChangedEventArgs<T>(
                            Create(changeInfo.Old),
                            SetChangeInfo.Replace(changeInfo.Old, changeInfo.New)));
                    }
                }
            });
        }

        public event SetChangedEventHandler SetChanged;

        private void OnSetChanged(ISetChangedEventArgs e) => this.SetChanged?.Invoke(this, e);

        /// <summary>
        /// Membership uses tItem's own Equals, so an overridden Equals decides the result.
        /// </summary>
        public bool Contains(object item) => item is T tItem && Count > 0 && tItem.Equals(Source.Value);
        /// <summary>
        /// The flag makes repeated Dispose calls release the subscription only once.
        /// </summary>
        public void Dispose()
        {
            if (!Disposed)
            {
                Disposed = true;
                Subscription.Dispose();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (Count > 0)
            {
                yield return Source.Value;
            }
        }

        public IImmutableCollection<T> ToImmutable() => Count > 0 ? Create(Source.Value) : Create<T>();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
