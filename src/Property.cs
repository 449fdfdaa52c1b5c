/*
 * Builds readable, writable properties by pairing an IPropertySource, which yields the current
 * value and lets observers subscribe to changes, with a setter action; Create wraps the pair in
 * ExplicitProperty. The FromValue overloads keep the value in a captured local and get a notify
 * action from PropertySource.Create, which fires subscribers when the value changes. Select and
 * SelectMany derive new properties from existing ones, reading through PropertySource.SelectMany
 * and writing back to the source. BindTo and TwoWayBind connect properties by subscribing and
 * copying values across, and they return disposables that end those subscriptions.
 */
namespace Utilities
{
    public static class Property
    {
        /// <summary>
        /// A read follows whichever inner property the selector returns for the current outer
        /// value. A write calls the selector again on the current outer value and assigns to the
        /// property it returns then.
        /// </summary>
        public static IProperty<TResult> SelectMany<TSource, TResult>(
            this IProperty<TSource> property,
            System.Func<TSource, IProperty<TResult>> selector)
        {
            return Create(
                PropertySource.SelectMany<TSource, TResult>(property, selector),
                res => selector(property.Value).Value = res);
        }

        /// <summary>
        /// A read gives selector(property.Value), and a write stores backSelector(res) into
        /// property. For example, with int values, selector x =&gt; x * 2 and backSelector y =&gt;
        /// y / 2, writing 5 stores 2, and the property then reads back 4.
        /// </summary>
        public static IProperty<TResult> Select<TSource, TResult>(
            this IProperty<TSource> property,
            System.Func<TSource, TResult> selector,
            System.Func<TResult, TSource> backSelector)
        {
            return Create(
                PropertySource.SelectMany<TSource, TResult>(property, val => PropertySource.Return(selector(val))),
                res => property.Value = backSelector(res));
        }

        public static IProperty<T> Create<T>(
            IPropertySource<T> source,
            System.Action<T> setValue)
        {
            return new ExplicitProperty<T>(source, setValue);
        }

        /// <summary>
        /// This overload does no equality check. Every assignment passes the handler the current
        /// value, the desired value, a callback that stores into the captured local, and a callback
        /// that fires notify. The stored value and the notification change only if the handler
        /// calls those callbacks.
        /// </summary>
        public static IProperty<T> FromValue<T>(
            T value,
            System.Action<SettingData<T>> setValue)
        {
            System.Action notify;
            var source = PropertySource.Create(() => value, out notify);

            System.Action<T> setter = desiredValue => setValue(
                new SettingData<T>(value, desiredValue, a => value = a, () => notify()));

            return Create(source, setter);
        }

        // Allows for easy observation of changes to the property.
        public static IProperty<T> FromValue<T>(
            T value,
            System.Action<T> beforeChange,
            System.Action<T> afterChange,
            System.Collections.Generic.IEqualityComparer<T> comparer)
        {
            System.Action notify;
            var source = PropertySource.Create(() => value, out notify);

            return Create(
                source: source,
                setValue: newValue => {
                    // Equal values are dropped with no callbacks and no notification, so setting
                    // the same value twice notifies once. beforeChange receives the old value and
                    // afterChange the new one.
                    if (!comparer.Equals(value, newValue))
                    {
                        beforeChange(value);
                        value = newValue;
                        afterChange(value);

                        // Notify the source.
                        notify();
                    }
                });
        }

        public static IProperty<T> FromValue<T>(
            T value, System.Action<T> beforeChange, System.Action<T> afterChange)
        {
            return FromValue(value, beforeChange, afterChange,
                System.Collections.Generic.EqualityComparer<T>.Default);
        }

        public static IProperty<T> FromValue<T>(
            T value,
            string name,
            System.Action<System.ComponentModel.PropertyChangedEventArgs> notifyChanges,
            System.Collections.Generic.IEqualityComparer<T> comparer)
        {
            // The event args object is built once and reused, so every notifyChanges call receives
            // the same instance. beforeChange does nothing here.
            var args = new System.ComponentModel.PropertyChangedEventArgs(name);
            return FromValue(value, _ => { }, _ => notifyChanges(args), comparer);
        }

        public static IProperty<T> FromValue<T>(
            T value,
            string name,
            System.Action<System.ComponentModel.PropertyChangedEventArgs> notifyChanges)
        {
            return FromValue(value, name, notifyChanges, System.Collections.Generic.EqualityComparer<T>.Default);
        }

        public static IProperty<T> FromValue<T>(
            T value,
            System.Linq.Expressions.Expression<System.Func<T>> memberAccessExpression,
            System.Action<System.ComponentModel.PropertyChangedEventArgs> notifyChanges,
            System.Collections.Generic.IEqualityComparer<T> comparer)
        {
            // Only the member name is taken from the expression; the starting value comes from the
            // value parameter.
            var info = Reflection.GetMemberAccessInfo(memberAccessExpression);
            return FromValue(value, info.MemberName, notifyChanges, comparer);
        }

        public static IProperty<T> FromValue<T>(
            T value,
            System.Linq.Expressions.Expression<System.Func<T>> memberAccessExpression,
            System.Action<System.ComponentModel.PropertyChangedEventArgs> notifyChanges)
        {
            return FromValue(value, memberAccessExpression, notifyChanges, System.Collections.Generic.EqualityComparer<T>.Default);
        }

        public static IProperty<T> FromValue<T>(
            T value,
            System.Collections.Generic.IEqualityComparer<T> comparer)
        {
            System.Action notify;
            var source = PropertySource.Create(() => value, out notify);

            // Works like the callback overload without before or after hooks: an equal value is
            // ignored, and a different value is stored and then notified.
            System.Action<T> setValue = newValue => {
                if (!comparer.Equals(value, newValue))
                {
                    value = newValue;
                    notify();
                }
            };

            return Create(source, setValue);
        }

        /// <summary>
        /// When no argument is given, value is default(T), for example 0 for int or null for
        /// reference types.
        /// </summary>
        public static IProperty<T> FromValue<T>(
            T value = default(T))
        {
            return FromValue(value, System.Collections.Generic.EqualityComparer<T>.Default);
        }


        public static IProperty<T> FromProperty<T>(
            object instance,
            string propertyName)
        {
            // Both arguments are checked before instance.GetType() is called, because that call
            // needs a non-null instance.
            Utilities.Diagnostics.Debugging.AssertAreNotNull(instance, propertyName);

            var type = instance.GetType();

            // The lookup uses the runtime type of instance, not T. Type.GetProperty matches a
            // public property by name and returns null when none matches.
            var memberInfo = type.GetProperty(propertyName);
            return Create(
                PropertySource.FromProperty<T>(instance, type, memberInfo),
                val => memberInfo.SetValue(instance, val));
        }

        public static IProperty<T> FromProperty<T>(
            System.Linq.Expressions.Expression<System.Func<T>> memberAccessExpression)
        {
            Utilities.Diagnostics.Debugging.AssertAreNotNull(memberAccessExpression);

            // Both the target object and the property name come from the expression, and reads and
            // writes then go through reflection.
            var info = Reflection.GetMemberAccessInfo(memberAccessExpression);
            return FromProperty<T>(info.Instance, info.MemberName);
        }

        public static System.IDisposable BindTo<T>(
            this IPropertySource<T> source,
            IProperty<T> target)
        {
            // On each change notification from source, its current value is written into target;
            // disposing the result ends this one-way link.
            return PropertySource.Subscribe(source, val => target.Value = val);
        }

        public static System.IDisposable TwoWayBind<T>(
           this IProperty<T> first, IProperty<T> second)
        {
            // Two one-way links. A change to first writes into second, whose notification writes
            // back into first. With the comparer-based FromValue properties that write-back is an
            // equal value, so the chain stops there. Disposing the result removes both links.
            var firstToSecond = BindTo(first, second);
            System.IDisposable secondToFirst = BindTo(second, first);

            return ExplicitDisposable.Create(() =>
            {
                firstToSecond.Dispose();
                secondToFirst.Dispose();
            });
        }

        public static IProperty<T> Default<T>()
        {
            return FromValue(default(T));
        }
    }



    /// <summary>
    /// Adapts two delegates to IPropertySource: Value calls getValue on every read without caching,
    /// and RawSubscribe forwards to the rawSubscribe delegate.
    /// </summary>
    internal class ExplicitPropertySource<T> : IPropertySource<T>
    {
        private readonly System.Func<T> _GetValue;
        private readonly System.Func<System.Action, System.IDisposable> _RawSubscribe;

        public T Value
        {
            get { return _GetValue(); }
        }

        public ExplicitPropertySource(
            System.Func<System.Action, System.IDisposable> rawSubscribe,
            System.Func<T> getValue)
        {
            _RawSubscribe = rawSubscribe;
            _GetValue = getValue;
        }

        public System.IDisposable RawSubscribe(System.Action rawObserver)
        {
            return _RawSubscribe(rawObserver);
        }
    }

    /// <summary>
    /// Holds an old and new value pair; both fields are readonly, so they are fixed at
    /// construction.
    /// </summary>
    public struct ChangeInfo<T>
    {
        public readonly T Old;
        public readonly T New;

        public ChangeInfo(T oldValue, T newValue)
        {
            Old = oldValue;
            New = newValue;
        }
    }

    /// <summary>
    /// Value and RawSubscribe forward to the wrapped source, while the notify action is kept
    /// separately so its holder can fire subscribers itself. Whether notify actually reaches that
    /// source's subscribers depends on what the caller passed in.
    /// </summary>
    public class NotifyingPropertySource<T> : IPropertySource<T>
    {
        private readonly IPropertySource<T> Source;
        private readonly System.Action DoNotify;

        public T Value
        {
            get { return Source.Value; }
        }

        public NotifyingPropertySource(
            IPropertySource<T> source,
            System.Action notify)
        {
            Source = source;
            DoNotify = notify;
        }

        // Notify the source that the value has been externally changed, allowing Subscribers to update.
        public void Notify()
        {
            DoNotify();
        }

        public System.IDisposable RawSubscribe(System.Action rawObserver)
        {
            return Source.RawSubscribe(rawObserver);
        }
    }
}
