/*
 * Immutable value-type change record holding a mode and two item slots. The constructor stores its
 * arguments as given, without the null and same-item checks that the SetChangeInfo factories
 * apply. The non-generic interface exposes the same slots as objects, boxing them when T is a
 * value type.
 */
using System;

namespace Utilities
{
    public struct SetChangeInfo<T>
        : ISetChangeInfo<T>
    {
        private readonly SetChangedMode _Mode;
        private readonly T _OldItem;
        private readonly T _NewItem;

        public SetChangedMode Mode
        {
            get
            {
                return this._Mode;
            }
        }

        Object ISetChangeInfo.OldItem
        {
            get
            {
                return this._OldItem;
            }
        }

        Object ISetChangeInfo.NewItem
        {
            get
            {
                return this._NewItem;
            }
        }

        public T OldItem
        {
            get
            {
                return this._OldItem;
            }
        }

        public T NewItem
        {
            get
            {
                return this._NewItem;
            }
        }

        public SetChangeInfo(SetChangedMode mode, T oldItem, T newItem)
        {
            this._Mode = mode;
            this._OldItem = oldItem;
            this._NewItem = newItem;
        }
    }
}
