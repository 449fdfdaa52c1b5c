/*
 * Builds observable properties: each source pairs a parameterless change signal, attached through
 * RawSubscribe, with a Value getter that is read on demand. Adapters turn list events, Changed
 * events and INotifyPropertyChanged into sources, and each operator wraps a source's subscribe
 * function and getter into a new source made by PropertySource.Create. Select and every Merge are
 * built on SelectMany, which re-subscribes the inner source whenever the outer one signals.
 * Subscribe adds an immediate first call plus change filtering before values reach a callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Utilities.Diagnostics;

namespace Utilities
{
    public static partial class PropertySource
    {
        /// <summary>
        /// Signals only for resets, additions and deletions, the changes that can alter Count. Each
        /// subscription adds its own handler, and its disposable removes that same handler.
        /// </summary>
        public static IPropertySource<int> FromBindingListCount(IBindingList list)
        {
            return PropertySource.Create(
                observer =>
                {
                    ListChangedEventHandler handler = (sender, e) =>
                    {
                        switch (e.ListChangedType)
                        {
                            case ListChangedType.Reset:
                            case ListChangedType.ItemAdded:
                            case ListChangedType.ItemDeleted:
                                observer(); break;
                        }
                    };
                    list.ListChanged += handler;
                    return ExplicitDisposable.Create(() => list.ListChanged -= handler);
                },
                () => list.Count);
        }

        /// <summary>
        /// Prefers a public event named after the property plus "Changed" whose handler type is
        /// exactly EventHandler. Otherwise it uses INotifyPropertyChanged filtered by this
        /// property's name, and otherwise it throws. Value reads the property by reflection on each
        /// access, so a wrong T fails on read rather than here.
        /// </summary>
        internal static IPropertySource<T> FromProperty<T>(object instance, Type instanceType, PropertyInfo memberInfo)
        {
            var memberName = memberInfo.Name;
            var memberEvent = instanceType.GetEvent(memberName + "Changed");

            Func<Action, IDisposable> rawSubscribe;
            if (memberEvent != null && memberEvent.EventHandlerType == typeof(EventHandler))
            {
                rawSubscribe = observer =>
                {
                    EventHandler eventHandler = (s, e) => observer();
                    memberEvent.AddEventHandler(instance, eventHandler);
                    return ExplicitDisposable.Create(() => memberEvent.RemoveEventHandler(instance, eventHandler));
                };
            }
            else if (instance is INotifyPropertyChanged notifyPropertyChanged)
            {
                rawSubscribe = observer =>
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (e.PropertyName == memberName) observer();
                    };
                    notifyPropertyChanged.PropertyChanged += handler;
                    return ExplicitDisposable.Create(() => notifyPropertyChanged.PropertyChanged -= handler);
                };
            }
            else throw new Exception("This member cannot be observed.");

            return PropertySource.Create(rawSubscribe, () => (T)memberInfo.GetValue(instance));
        }

        /// <summary>
        /// Looks the property up on the runtime type of instance, not on T. propertyName must name
        /// a public property there, as GetProperty returns null otherwise.
        /// </summary>
        public static IPropertySource<T> FromProperty<T>(object instance, string propertyName)
        {
            Debugging.AssertAreNotNull(instance, propertyName);

            var type = instance.GetType();
            var member = type.GetProperty(propertyName);

            return FromProperty<T>(instance, type, member);
        }

        public static IPropertySource<T> FromProperty<T>(Expression<Func<T>> memberAccessExpression)
        {
            var info = Reflection.GetMemberAccessInfo(memberAccessExpression);
            return FromProperty<T>(info.Instance, info.MemberName);
        }

        /// <summary>
        /// For each subscription, forwards a signal only when comparer says Value differs from the
        /// last value forwarded. Value itself is not filtered.
        /// </summary>
        public static IPropertySource<T> Distinct<T>(this IPropertySource<T> source, IEqualityComparer<T> comparer)
        {
            Debugging.AssertAreNotNull(source, comparer);

            return PropertySource.Create(
                action =>
                {
                    var cachedValue = default(T);
                    var sendAndCache = new Action<T>(value =>
                    {
                        // The cache is updated before the observer is called, so a change the
                        // observer makes itself is compared with the value just sent.
                        cachedValue = value;
                        action();
                    });
                    var sendIfChanged = new Action(() =>
                    {
                        var value = source.Value;
                        if (!comparer.Equals(value, cachedValue)) sendAndCache(value);
                    });
                    // The first signal always passes and seeds the cache, and then observer
                    // replaces itself with the comparing path, which is read afresh on each call.
                    // Otherwise an int source whose first signal carries 0 would match the default
                    // 0 and be dropped.
                    Action observer = null;
                    observer = () =>
                    {
                        observer = sendIfChanged;
                        sendAndCache(source.Value);
                    };
                    return source.RawSubscribe(() => observer());
                },
                () => source.Value);
        }

        public static IPropertySource<T> Distinct<T>(this IPropertySource<T> source)
        {
            return source.Distinct(EqualityComparer<T>.Default);
        }

        /// <summary>
        /// Calls action once before attaching it, so a subscriber learns the current state at once.
        /// </summary>
        public static IPropertySource<T> Eager<T>(this IPropertySource<T> source)
        {
            return PropertySource.Create(
                action =>
                {
                    action();
                    return source.RawSubscribe(action);
                },
                () => source.Value);
        }

        /// <summary>
        /// Drops any signal raised while RawSubscribe is still running, such as the immediate call
        /// of an Eager source. The wrapper reads send at call time, and send stays a no-op until
        /// the subscription call returns.
        /// </summary>
        public static IPropertySource<T> Lazy<T>(this IPropertySource<T> source)
        {
            return PropertySource.Create(
                action =>
                {
                    var send = new Action(() => { });
                    var subscription = source.RawSubscribe(() => send());
                    send = action;
                    return subscription;
                },
                () => source.Value);
        }

        /// <summary>
        /// Signals when the outer source, or the inner source it currently selects, signals. An
        /// outer signal disposes the old inner subscription, then selects and subscribes a new
        /// inner source from the current outer Value, then calls observer once. Value ignores
        /// subscription state and calls selector on every read.
        /// </summary>
        public static IPropertySource<TResult> SelectMany<TSource, TResult>(this IPropertySource<TSource> source, Func<TSource, IPropertySource<TResult>> selector)
        {
            Debugging.AssertAreNotNull(source, selector);

            return PropertySource.Create(
                observer =>
                {
                    IDisposable rightSubscription = ExplicitDisposable.Empty;
                    var reattachRight = new Func<TSource, IPropertySource<TResult>>(leftValue =>
                    {
                        rightSubscription.Dispose();
                        var newRight = selector(leftValue);
                        // Lazy stops the new inner source from signalling while it subscribes; the
                        // observer call after reattaching reports the switch instead.
                        rightSubscription = newRight.Lazy().RawSubscribe(observer);
                        return newRight;
                    });
                    // Lazy suppresses signals during this subscribe call. The first inner
                    // subscription therefore comes only from the explicit reattach below, and
                    // observer is not called while subscribing.
                    var leftSubscription = source.Lazy().RawSubscribe(() =>
                    {
                        reattachRight(source.Value);
                        observer();
                    });
                    reattachRight(source.Value);
                    return ExplicitDisposable.Create(() =>
                    {
                        leftSubscription.Dispose();
                        rightSubscription.Dispose();
                    });
                },
                () => selector(source.Value).Value);
        }

        /// <summary>
        /// A null outer value maps to a single shared constant source that never signals and always
        /// yields defaultResult.
        /// </summary>
        public static IPropertySource<TResult> SelectManyNonNull<TSource, TResult>(this IPropertySource<TSource> source, TResult defaultResult, Func<TSource, IPropertySource<TResult>> selector) where TSource : class
        {
            var altProperty = Return(defaultResult);
            return source.SelectMany(val => (val == null) ? altProperty : selector(val));
        }

        public static IPropertySource<TResult> SelectManyNonNull<TSource, TResult>(this IPropertySource<TSource> source, Func<TSource, IPropertySource<TResult>> selector) where TSource : class where TResult : class
        {
            return source.SelectManyNonNull(null, selector);
        }

        /// <summary>
        /// The inner constant source never signals, so only the signals of source propagate;
        /// selector runs on each Value read.
        /// </summary>
        public static IPropertySource<TResult> Select<TSource, TResult>(this IPropertySource<TSource> source, Func<TSource, TResult> selector)
        {
            Debugging.AssertAreNotNull(source, selector);

            return source.SelectMany(value => Return(selector(value)));
        }

        /// <summary>
        /// The cast runs on each Value read, so a wrong type throws there.
        /// </summary>
        public static IPropertySource<T> Cast<T>(this IPropertySource<object> source)
        {
            return source.Select(obj => (T)obj);
        }

        public static IPropertySource<T> As<T>(this IPropertySource<object> source) where T : class
        {
            return source.Select(obj => obj as T);
        }

        /// <summary>
        /// Signals when either source does. The outer parameter is ignored and left.Value is read
        /// again when the result is computed, so the result uses the current left value; each left
        /// signal resubscribes right.
        /// </summary>
        public static IPropertySource<TResult> Merge<TLeft, TRight, TResult>(this IPropertySource<TLeft> left, IPropertySource<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            Debugging.AssertAreNotNull(left, right, selector);

            return left.SelectMany(oldLeftValue => right.Select(rightValue => selector(left.Value, rightValue)));
        }

        public static IPropertySource<(TLeft, TRight)> Merge<TLeft, TRight>(this IPropertySource<TLeft> left, IPropertySource<TRight> right)
        {
            return left.Merge(right, (l, r) => (l, r));
        }

        public static IPropertySource<TResult> Merge<TLeft, TMiddle, TRight, TResult>(this IPropertySource<TLeft> left, IPropertySource<TMiddle> middle, IPropertySource<TRight> right, Func<TLeft, TMiddle, TRight, TResult> selector)
        {
            Debugging.AssertAreNotNull(left, middle, right, selector);

            return left.SelectMany(oldLeftValue => middle.SelectMany(oldMiddleValue => right.Select(rightValue => selector(left.Value, middle.Value, rightValue))));
        }

        /// <summary>
        /// A signal from any source recreates the subscriptions of all sources nested after it; for
        /// example, a signal from a resubscribes b, c and d.
        /// </summary>
        public static IPropertySource<TResult> Merge<TA, TB, TC, TD, TResult>(this IPropertySource<TA> a, IPropertySource<TB> b, IPropertySource<TC> c, IPropertySource<TD> d, Func<TA, TB, TC, TD, TResult> selector)
        {
            Debugging.AssertAreNotNull(a, b, c, d, selector);

            return a.SelectMany(oldA => b.SelectMany(oldB => c.SelectMany(oldC => d.Select(dVal => selector(a.Value, b.Value, c.Value, dVal)))));
        }

        public static IPropertySource<TResult> Merge<TA, TB, TC, TD, TE, TResult>(this IPropertySource<TA> a, IPropertySource<TB> b, IPropertySource<TC> c, IPropertySource<TD> d, IPropertySource<TE> e, Func<TA, TB, TC, TD, TE, TResult> selector)
        {
            Debugging.AssertAreNotNull(a, b, c, d, e, selector);

            return a.SelectMany(oldA => b.SelectMany(oldB => c.SelectMany(oldC => d.SelectMany(oldD => e.Select(eVal => selector(a.Value, b.Value, c.Value, d.Value, eVal))))));
        }

        public static IPropertySource<TResult> Merge<TA, TB, TC, TD, TE, TF, TResult>(this IPropertySource<TA> a, IPropertySource<TB> b, IPropertySource<TC> c, IPropertySource<TD> d, IPropertySource<TE> e, IPropertySource<TF> f, Func<TA, TB, TC, TD, TE, TF, TResult> selector)
        {
            Debugging.AssertAreNotNull(a, b, c, d, e, f, selector);

            return a.SelectMany(oldA => b.SelectMany(oldB => c.SelectMany(oldC => d.SelectMany(oldD => e.SelectMany(oldE => f.Select(fVal => selector(a.Value, b.Value, c.Value, d.Value, e.Value, fVal)))))));
        }

        /// <summary>
        /// After the first forwarded signal, Distinct drops signals that leave the result
        /// unchanged. With left false, right going from true to false keeps the result false, so
        /// that signal is not forwarded.
        /// </summary>
        public static IPropertySource<bool> And(this IPropertySource<bool> left, IPropertySource<bool> right)
        {
            Debugging.AssertAreNotNull(left, right);

            return left.Merge(right, (l, r) => (l && r)).Distinct();
        }

        public static IPropertySource<bool> Or(this IPropertySource<bool> left, IPropertySource<bool> right)
        {
            Debugging.AssertAreNotNull(left, right);

            return left.Merge(right, (l, r) => (l || r)).Distinct();
        }

        /// <summary>
        /// Eager's immediate call passes through Distinct's seeding path, so observer gets the
        /// current value at once and afterwards only values that comparer reports as different. In
        /// this order, that first call also fills Distinct's cache.
        /// </summary>
        public static IDisposable Subscribe<T>(this IPropertySource<T> source, Action<T> observer, IEqualityComparer<T> comparer)
        {
            Debugging.AssertAreNotNull(source, comparer);

            return source
                .Eager()
                .Distinct(comparer)
                .RawSubscribe(() => observer(source.Value));
        }

        public static IDisposable Subscribe<T>(this IPropertySource<T> source, Action<T> observer)
        {
            Debugging.AssertAreNotNull(source, observer);

            return source
                .Eager()
                .Distinct()
                .RawSubscribe(() => observer(source.Value));
        }

        /// <summary>
        /// oldValue belongs to this one subscription, starts at default(T) and is updated after
        /// each callback. Example: an int source at 5 and then 7 yields ChangeInfo(0, 5) at once,
        /// then ChangeInfo(5, 7).
        /// </summary>
        public static IDisposable SubscribeToChanges<T>(this IPropertySource<T> source, Action<ChangeInfo<T>> observer, IEqualityComparer<T> comparer)
        {
            Debugging.AssertAreNotNull(source, observer, comparer);

            var oldValue = default(T);
            return source.Subscribe(
                value =>
                {
                    observer(new ChangeInfo<T>(oldValue, value));
                    oldValue = value;
                },
                comparer);
        }

        public static IDisposable SubscribeToChanges<T>(this IPropertySource<T> source, Action<ChangeInfo<T>> observer)
        {
            return source.SubscribeToChanges(observer, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// Only the member's name is used; the expression is never evaluated. One args instance is
        /// reused for every signal, with no immediate call and no change filtering.
        /// </summary>
        public static IDisposable NotifyChangesAs<T>(this IPropertySource<T> source, Expression<Func<T>> memberAccessExpression, Action<PropertyChangedEventArgs> onPropertyChanged)
        {
            Debugging.AssertAreNotNull(source, memberAccessExpression, onPropertyChanged);

            if (!(memberAccessExpression.Body is MemberExpression memberExpression))
                throw new Exception("Expression must be a member access.");
            var propertyChangedEventArgs = new PropertyChangedEventArgs(memberExpression.Member.Name);

            return source.RawSubscribe(() => onPropertyChanged(propertyChangedEventArgs));
        }

        /// <summary>
        /// Eager gives one call on subscription. Without Distinct, action then runs on every signal
        /// from either source, even when the values are unchanged.
        /// </summary>
        public static IDisposable MergeSubscribe<L, R>(this IPropertySource<L> left, IPropertySource<R> right, Action<L, R> action)
        {
            Debugging.AssertAreNotNull(left, right, action);

            var property = left.Merge(right, (l, r) => new
            {
                l,
                r
            });
            return property.Eager().RawSubscribe(() =>
            {
                var lr = property.Value;
                action(lr.l, lr.r);
            });
        }

        public static IDisposable MergeSubscribe<L, M, R>(this IPropertySource<L> left, IPropertySource<M> middle, IPropertySource<R> right, Action<L, M, R> action)
        {
            Debugging.AssertAreNotNull(left, middle, right, action);

            var property = left.Merge(middle, right, (l, m, r) => new
            {
                l,
                m,
                r
            });
            return property.Eager().RawSubscribe(() =>
            {
                var lmr = property.Value;
                action(lmr.l, lmr.m, lmr.r);
            });
        }

        /// <summary>
        /// Signals and Value reads both go through SynchronizationContext.Send, which blocks the
        /// caller until the delegate has run. The function's result leaves through the captured
        /// local.
        /// </summary>
        public static IPropertySource<T> Synchronize<T>(this IPropertySource<T> source, System.Threading.SynchronizationContext syncContext)
        {
            Debugging.AssertAreNotNull(source, syncContext);

            Action<Action> safeAction = action => syncContext.Send(_ => action(), null);
            Func<Func<T>, T> safeFunction = function =>
            {
                var result = default(T);
                syncContext.Send(_ => result = function(), null);
                return result;
            };
            return PropertySource.Create(
                observer => source.RawSubscribe(() => safeAction(observer)),
                () => safeFunction(() => source.Value));
        }

        /// <summary>
        /// Captures the calling thread's current context when this method runs, not when
        /// subscribing or reading.
        /// </summary>
        public static IPropertySource<T> Synchronize<T>(this IPropertySource<T> source)
        {
            return source.Synchronize(System.Threading.SynchronizationContext.Current);
        }
    }
}
