/*
 * Factory methods turn a subscription mechanism and a getter into a property source; every variant
 * ends by passing a subscribe function and a getter to ExplicitPropertySource. Each subscription
 * registers one handler and returns a disposable that removes that same handler.
 */
using Utilities.Diagnostics;
using System;

namespace Utilities
{
    public static partial class PropertySource
    {
        public static IPropertySource<T> Create<T>(Func<Action, IDisposable> rawSubscribe, Func<T> getValue)
        {
            Debugging.AssertAreNotNull(rawSubscribe, getValue);

            return new ExplicitPropertySource<T>(rawSubscribe, getValue);
        }

        /// <summary>
        /// Each subscription gets a fresh EventHandler that ignores sender and args and only
        /// signals.
        /// </summary>
        public static IPropertySource<T> Create<T>(Func<T> getValue, Action<EventHandler> addHandler, Action<EventHandler> removeHandler)
        {
            return Create(getValue,
                notify => (s, e) => notify(),
                addHandler,
                removeHandler);
        }

        /// <summary>
        /// createHandler runs once per subscription, and the same handler instance is removed
        /// later, since event removal matches by delegate equality.
        /// </summary>
        public static IPropertySource<T> Create<T, TEventHandler>(
            Func<T> getValue,
            Func<Action, TEventHandler> createHandler,
            Action<TEventHandler> addEventHandler,
            Action<TEventHandler> removeEventHandler)
        {
            return Create(
                rawObserver =>
                {
                    var eventHandler = createHandler(rawObserver);
                    addEventHandler(eventHandler);
                    return ExplicitDisposable.Create(() => removeEventHandler(eventHandler));
                },
                getValue);
        }

        public static IPropertySource<T> Create<T>(Func<T> getValue, Action<Action> addHandler, Action<Action> removeHandler)
        {
            return PropertySource.Create(
                rawObserver =>
                {
                    addHandler(rawObserver);
                    return ExplicitDisposable.Create(() => removeHandler(rawObserver));
                },
                getValue);
        }

        public static NotifyingPropertySource<T> Create<T>(Func<T> getValue)
        {
            var property = PropertySource.Create(getValue, out Action notify);
            return new NotifyingPropertySource<T>(property, notify);
        }

        /// <summary>
        /// notifyEvent is a multicast delegate shared by notify and the subscribe function. Notify
        /// reads it once, so subscribers added or removed during a notification affect only later
        /// ones; with no subscribers, notify does nothing.
        /// </summary>
        public static IPropertySource<T> Create<T>(Func<T> getValue, out Action notify)
        {
            Action notifyEvent = null;
            notify = () => notifyEvent?.Invoke();

            return Create(
                observer =>
                {
                    notifyEvent += observer;
                    return ExplicitDisposable.Create(() => notifyEvent -= observer);
                },
                getValue);
        }

        /// <summary>
        /// Never signals, and disposing its subscription does nothing.
        /// </summary>
        public static IPropertySource<T> Return<T>(T value)
        {
            return Create(
                observer => ExplicitDisposable.Empty,
                () => value);
        }

        /// <summary>
        /// Each subscription owns a timer that fires every interval milliseconds on thread-pool
        /// threads. The timer never calls getValue, which runs only when Value is read; disposal
        /// stops and disposes that timer.
        /// </summary>
        public static IPropertySource<T> Periodic<T>(int interval, Func<T> getValue)
        {
            return PropertySource.Create(
                rawObserver =>
                {
                    var rawTimer = new System.Timers.Timer(interval);
                    rawTimer.AutoReset = true;
                    rawTimer.Elapsed += (s, e) => rawObserver();
                    rawTimer.Start();
                    return ExplicitDisposable.Create(() => { rawTimer.Stop(); rawTimer.Dispose(); });
                },
                getValue);
        }
    }
}
