/*
 * Wraps a value in IValue<T> under one of three evaluation modes. Eager stores a value that has
 * already been computed. Lazy and Concurrent run a factory on the first read and cache the result
 * under a lock. The two deferred classes have identical code and differ only in the ValueType they
 * report. SelectMany uses that ValueType to choose the mode of the composed value. Select maps
 * through SelectMany by wrapping each mapped result in Eager.
 */
using System;
using System.Linq;

namespace Utilities
{
    internal class ConcurrentValue<T> : IValue<T>
    {
        private readonly Func<T> _GetValue;
        private T _Value;
        /// <summary>
        /// The cache is marked by this flag rather than by a null check, so a factory that returns
        /// null or default still runs only once.
        /// </summary>
        private bool GotValue;
        private readonly object Locker = new object();

        public ValueType Type => ValueType.Concurrent;
        public T Value => GetValue();

        public ConcurrentValue(Func<T> getValue)
        {
            _GetValue = getValue;
        }

        private T GetValue()
        {
            // The lock lets only one first read run the factory while concurrent readers wait for
            // the cached result. If the factory throws, GotValue stays false and the next read
            // tries again.
            lock (Locker)
            {
                if (!GotValue)
                {
                    _Value = _GetValue();
                    GotValue = true;
                }
            }
            return _Value;
        }
    }

    internal class LazyValue<T> : IValue<T>
    {
        private readonly Func<T> _GetValue;
        private T _Value;
        private bool GotValue;
        private readonly object Locker = new object();

        public ValueType Type => ValueType.Lazy;
        public T Value => GetValue();

        public LazyValue(Func<T> getValue)
        {
            _GetValue = getValue;
        }

        private T GetValue() 
        {
            lock (Locker)
            {
                if (!GotValue)
                {
                    // This is the same logic as ConcurrentValue: the factory runs once under the
                    // lock and its result is cached.
                    _Value = _GetValue();
                    GotValue = true;
                }
            }
            return _Value;
        }
    }

    internal class EagerValue<T> : IValue<T>
    {
        public ValueType Type => ValueType.Eager;

        public T Value { get; }

        public EagerValue(T value)
        {
            Value = value;
        }
    }

    public static class Value
    {
        public static IValue<T> Lazy<T>
        (Func<T> getValue) => new LazyValue<T>(getValue);

        public static IValue<T> Concurrent<T>
        (Func<T> getValue) => new ConcurrentValue<T>(getValue);

        public static IValue<T> Eager<T>
        (T value) => new EagerValue<T>(value);

        public static IValue<T> SelectMany<S, T>(
            this IValue<S> source,
            Func<S, IValue<T>> selector)
        {
            switch (source.Type)
            {
                // Eager source: the selector runs now, and its IValue is returned as it is,
                // keeping that value's own mode.
                case ValueType.Eager:   return selector(source.Value);

                case ValueType.Concurrent:
                    // Deferred source: neither source.Value nor the selector runs until the result
                    // is first read. The selector's IValue is then read and unwrapped, so its own
                    // mode is not kept.
                    return Value.Concurrent(() => selector(source.Value).Value);

                case ValueType.Lazy:
                    return Value.Lazy(() => selector(source.Value).Value);

                default:
                    throw new NotSupportedException("Value type is not supported.");
            }
        }

        /// <summary>
        /// For example, Eager(3).Select(x =&gt; x + 1) computes 4 at once, while Lazy(() =&gt;
        /// 3).Select(x =&gt; x + 1) gives a Lazy that computes 4 on its first read.
        /// </summary>
        public static IValue<T> Select<S, T>(this IValue<S> source, Func<S, T> selector) =>
            source.SelectMany(val => Value.Eager(selector(val)));
    }
}
