/*
 * Creates, reads and transforms set change records. The Add, Remove and Replace factories validate
 * their items and fix which slot each change uses: NewItem for an addition, OldItem for a removal,
 * and both for a replacement. Read dispatches on the mode to one of three callbacks that read
 * those same slots, and ApplyTo, Select and the void overloads are built on Read. Reverse, Cast
 * and Lazy construct records directly and skip the factories' checks.
 */
using System;

namespace Utilities
{
    public static class SetChangeInfo
    {
        public static R Read<R>(this ISetChangeInfo info, Func<Object, R> onAdded, Func<Object, R> onRemoved, Func<Object, Object, R> onReplaced)
        {
            switch (info.Mode)
            {
                case SetChangedMode.ItemAdded:
                    return onAdded.Invoke(info.NewItem);
                case SetChangedMode.ItemRemoved:
                    return onRemoved.Invoke(info.OldItem);
                case SetChangedMode.ItemReplaced:
                    return onReplaced.Invoke(info.OldItem, info.NewItem);
                default:
                    // A mode outside the three handled ones throws InvalidOperationException.
                    throw new InvalidOperationException("Unexpected SetChangedMode.");
            }
        }

        public static R Read<T, R>(this ISetChangeInfo<T> info, Func<T, R> onAdded, Func<T, R> onRemoved, Func<T, T, R> onReplaced)
        {
            switch (info.Mode)
            {
                case SetChangedMode.ItemAdded:
                    return onAdded.Invoke(info.NewItem);
                case SetChangedMode.ItemRemoved:
                    return onRemoved.Invoke(info.OldItem);
                case SetChangedMode.ItemReplaced:
                    return onReplaced.Invoke(info.OldItem, info.NewItem);
                default:
                    throw new InvalidOperationException("Unexpected SetChangedMode.");
            }
        }

        public static void Read(this ISetChangeInfo info, Action<Object> onAdded, Action<Object> onRemoved, Action<Object, Object> onReplaced)
        {
            // The actions are adapted through MakeVoidFunc so that this overload shares the
            // dispatch of the returning one.
            info.Read(onAdded.MakeVoidFunc(), onRemoved.MakeVoidFunc(), onReplaced.MakeVoidFunc());
        }

        public static void Read<T>(this ISetChangeInfo<T> info, Action<T> onAdded, Action<T> onRemoved, Action<T, T> onReplaced)
        {
            info.Read(onAdded.MakeVoidFunc(), onRemoved.MakeVoidFunc(), onReplaced.MakeVoidFunc());
        }

        public static void ApplyTo<T>(this ISetChangeInfo<T> changeInfo, IEditable<T> editable)
        {
            // Replays the change on an editable: an addition calls Add with the new item, a
            // removal calls Remove with the old item, and a replacement calls Replace with both.
            changeInfo.Read(editable.Add, editable.Remove, editable.Replace);
        }

        public static ISetChangeInfo<T> Lazy<T>(SetChangedMode mode, Func<T> getOld, Func<T> getNew)
        {
            return new LazySetChangeInfo<T>(mode, getOld, getNew);
        }

        public static ISetChangeInfo<T> Select<S, T>(this ISetChangeInfo<S> info, Func<S, T> selector)
        {
            // Goes through the factories, so mapped items must be non-null, and a replacement
            // whose two items map to the same object throws ArgumentException.
            return info.Read(
                newItem => SetChangeInfo.Add(selector(newItem)),
                oldItem => SetChangeInfo.Remove(selector(oldItem)),
                (oldItem, newItem) => SetChangeInfo.Replace(selector(oldItem), selector(newItem)));
        }

        public static ISetChangeInfo<T> Add<T>(T newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException(nameof(newItem));
            }

            return new SetChangeInfo<T>(SetChangedMode.ItemAdded, default(T), newItem);
        }

        public static ISetChangeInfo<T> Remove<T>(T oldItem)
        {
            if (oldItem == null)
            {
                throw new ArgumentNullException(nameof(oldItem));
            }

            return new SetChangeInfo<T>(SetChangedMode.ItemRemoved, oldItem, default(T));
        }

        public static ISetChangeInfo<T> Replace<T>(T oldItem, T newItem)
        {
            if (oldItem == null)
            {
                throw new ArgumentNullException(nameof(oldItem));
            }

            if (newItem == null)
            {
                throw new ArgumentNullException(nameof(newItem));
            }

            // Compares references through object casts, so two distinct but equal objects pass.
            // For a value type each item is boxed separately, so this check never matches.
            if ((Object)oldItem == (Object)newItem)
            {
                throw new ArgumentException("Old and new items cannot be the same.");
            }

            return new SetChangeInfo<T>(SetChangedMode.ItemReplaced, oldItem, newItem);
        }

        public static ISetChangeInfo<T> Reverse<T>(this ISetChangeInfo<T> changeInfo)
        {
            switch (changeInfo.Mode)
            {
                case SetChangedMode.ItemAdded:
                    // Swaps the two slots and flips the mode. Add(x), with OldItem default and
                    // NewItem x, becomes a record with OldItem x and NewItem default, which Read
                    // reports as a removal of x.
                    return new SetChangeInfo<T>(SetChangedMode.ItemRemoved, changeInfo.NewItem, changeInfo.OldItem);
                case SetChangedMode.ItemRemoved:
                    return new SetChangeInfo<T>(SetChangedMode.ItemAdded, changeInfo.NewItem, changeInfo.OldItem);
                case SetChangedMode.ItemReplaced:
                    // Replace(a, b) becomes Replace(b, a).
                    return new SetChangeInfo<T>(SetChangedMode.ItemReplaced, changeInfo.NewItem, changeInfo.OldItem);
                default:
                    throw new Exception("Unknown SetChangedMode.");
            }
        }

        public static ISetChangeInfo<T> Cast<T>(this ISetChangeInfo change)
        {
            // Both slots are cast, including the default slot of an addition or removal; a null in
            // that slot casts without error for a reference T.
            return new SetChangeInfo<T>(change.Mode, (T)change.OldItem, (T)change.NewItem);
        }
    }
}
