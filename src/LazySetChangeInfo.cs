/*
 * A set change record whose items are produced on demand. The mode is fixed at construction, while
 * OldItem and NewItem call the supplied delegates on every read, with no caching, so repeated
 * reads rerun the delegates and may return different values.
 */
using System;

namespace Utilities
{
    internal class LazySetChangeInfo<T>
        : ISetChangeInfo<T>
    {
        private readonly Func<T> _GetOld;
        private readonly Func<T> _GetNew;

        public SetChangedMode Mode { get; }

        public T OldItem
        {
            get
            {
                return this._GetOld();
            }
        }

        public T NewItem
        {
            get
            {
                return this._GetNew();
            }
        }

        public LazySetChangeInfo(SetChangedMode mode, Func<T> getOld, Func<T> getNew)
        {
            this.Mode = mode;
            this._GetOld = getOld;
            this._GetNew = getNew;
        }

        /// <summary>
        /// The non-generic view goes through the generic getters, so it also calls the delegates.
        /// </summary>
        object ISetChangeInfo.OldItem
        {
            get
            {
                return this.OldItem;
            }
        }

        object ISetChangeInfo.NewItem
        {
            get
            {
                return this.NewItem;
            }
        }
    }
}
