/*
 * Event data for a set change: the content before the change and the change records applied to it,
 * exposed both typed and, through the non-generic interface, as objects. The static helpers
 * project existing event data into another item type, by selector or by cast, and build new
 * arguments rather than changing the originals.
 */
using System;

namespace Utilities
{
    public class SetChangedEventArgs<T>
        : ISetChangedEventArgs<T>
        where T : class
    {
        private readonly IImmutableCollection<T> _OldItems;
        private readonly IImmutableCollection<ISetChangeInfo<T>> _Changes;

        IImmutableCollection<Object> ISetChangedEventArgs.OldItems
        {
            get
            {
                return this._OldItems;
            }
        }

        IImmutableCollection<ISetChangeInfo> ISetChangedEventArgs.Changes
        {
            get
            {
                return this._Changes;
            }
        }

        public IImmutableCollection<T> OldItems
        {
            get
            {
                return this._OldItems;
            }
        }

        public IImmutableCollection<ISetChangeInfo<T>> Changes
        {
            get
            {
                return this._Changes;
            }
        }

        public SetChangedEventArgs(IImmutableCollection<T> oldItems, IImmutableCollection<ISetChangeInfo<T>> changes)
        {
            this._OldItems = oldItems;
            this._Changes = changes;
        }

        public SetChangedEventArgs(IImmutableCollection<T> oldItems, ISetChangeInfo<T> change)
        {
            this._OldItems = oldItems;
            // A single change is wrapped in a one-element collection.
            this._Changes = ImmutableCollection.Create(change);
        }
    }

    public static class SetChangedEventArgs
    {
        public static SetChangedEventArgs<T> Select<S, T>(this ISetChangedEventArgs<S> args, Func<S, T> selector)
            where T : class
        {
            // Changes are mapped through SetChangeInfo.Select, so mapped items go through the
            // factories' null and same-item checks.
            return new SetChangedEventArgs<T>(
                args.OldItems.Select(selector),
                args.Changes.Select(change => change.Select(selector)));
        }

        public static ISetChangedEventArgs<T> Cast<T>(this ISetChangedEventArgs args)
            where T : class
        {
            return new SetChangedEventArgs<T>(
                args.OldItems.Select(item => (T)item),
                args.Changes.Select(change => change.Cast<T>()));
        }
    }
}
