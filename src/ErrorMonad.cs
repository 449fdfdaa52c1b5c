using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Error monad implementation
    /// </summary>
    internal class ErrorMonad<T> : UnitUnion<T, Exception>, IErrorMonad<T>
    {
        /// <summary>
        /// Constructs an error monad
        /// </summary>
        /// <param name="hasValue">Flag for <paramref name="value"/> and <paramref name="exception"/></param>
        /// <param name="value">When <paramref name="hasValue"/>, returns this value</param>
        /// <param name="exception">When not <paramref name="hasValue"/>, returns this exception</param>
        internal ErrorMonad(bool hasValue, T value, Exception exception) 
            : base(hasValue, value, exception) { }

        protected override T GetValue()
        {
            // The value of an error instance is unreadable; reading it rethrows the stored
            // exception.
            if (!HasValue)
                throw Error;

            return _Value;
        }
    }

    /// <summary>
    /// Provides functions for working with <see cref="IErrorMonad{T}"/> types
    /// </summary>
    public static class ErrorMonad
    {
        /// <summary>
        /// One shared success instance, reused by VoidValue and by Try(Action), so no allocation
        /// happens per call.
        /// </summary>
        private static readonly ErrorMonad<Void> _VoidValue = new ErrorMonad<Void>(true, Void.Instance, null);

        /// <summary>
        /// Asserts that the <paramref name="monad"/> has a value, and otherwise throws the underlying error
        /// </summary>
        /// <param name="monad">The monad</param>
        /// <exception cref="Exception">An evaluation error occured</exception>
        public static void Assert(this IErrorMonad monad)
        {
            if (!monad.HasValue) throw monad.Error;
        }

        /// <summary>
        /// Gets whether or not the <paramref name="monad"/> has an evaluation error
        /// </summary>
        /// <param name="monad">Monad to get the flag for</param>
        /// <returns>Boolean value indicating whether or not there was an error</returns>
        public static bool HasError(this IErrorMonad monad) => !monad.HasValue;

        /// <summary>
        /// Reads the underlying value from the <paramref name="monad"/> and applies the corresponding function
        /// </summary>
        /// <typeparam name="R">General return type of onValue and onError</typeparam>
        /// <param name="onValue">Function to be applied on result</param>
        /// <param name="onError">Function to be applied on exception</param>
        /// <returns>The result of either <paramref name="onValue"/> or <paramref name="onError"/></returns>
        public static R Read<R>(this IErrorMonad monad, Func<object, R> onValue, Func<Exception, R> onError)
        {
            // Error is checked first, so onValue never runs on a failed monad.
            if (HasError(monad))
                return onError(monad.Error);
            else
                return onValue(monad.Value);
        }

        /// <summary>
        /// Reads the underlying value from the <paramref name="monad"/> and applies the corresponding function
        /// </summary>
        /// <typeparam name="T">Value type parameter of the monad</typeparam>
        /// <typeparam name="R">General return type of onValue and onError</typeparam>
        /// <param name="onValue">Function to be applied on result</param>
        /// <param name="onError">Function to be applied on exception</param>
        /// <returns>The result of either <paramref name="onValue"/> or <paramref name="onError"/></returns>
        public static R Read<T, R>(this IErrorMonad<T> monad, Func<T, R> onValue, Func<Exception, R> onError)
        {
            if (HasError(monad))
                return onError(monad.Error);
            else
                return onValue(monad.Value);
        }

        /// <summary>
        /// Returns a wrapped unit value
        /// </summary>
        public static IErrorMonad<Void> VoidValue()
            => _VoidValue;

        /// <summary>
        /// Returns an <see cref="IErrorMonad{T}"/> with the <paramref name="value"/> as result
        /// </summary>
        /// <typeparam name="T">Return type of the result</typeparam>
        /// <param name="value">The value or unit element for the monad</param>
        /// <returns>An instance of <see cref="ErrorMonad{T}"/> class</returns>
        public static IErrorMonad<T> Unit<T>(T value)
            => new ErrorMonad<T>(true, value, null);

        /// <summary>
        /// Constructs an <see cref="IErrorMonad{T}"/> instance that contains an error
        /// </summary>
        /// <typeparam name="T">Return type of the result</typeparam>
        /// <param name="error">The exception to be thrown when underlying error occurs</param>
        /// <returns>An instance of <see cref="ErrorMonad{T}"/> class</returns>
        public static IErrorMonad<T> Error<T>(Exception error)
            => new ErrorMonad<T>(false, default(T), error);

        /// <summary>
        /// Constructs an <see cref="IErrorMonad{T}"/> instance that contains an error
        /// </summary>
        /// <param name="error">The exception to be thrown when underlying error occurs</param>
        /// <returns>An instance of <see cref="ErrorMonad{T}"/> class</returns>
        public static IErrorMonad<Void> Error(Exception error)
            => new ErrorMonad<Void>(false, null, error);

        /// <summary>
        /// Tries to run an action and wraps it as an <see cref="IErrorMonad{T}"/> value
        /// </summary>
        /// <param name="action">The action to be ran</param>
        /// <returns>An instance of <see cref="ErrorMonad{T}"/> (in value case just unit value)</returns>
        public static IErrorMonad Try(Action action)
        {
            // Every exception thrown by the action is captured in the result instead of
            // propagating.
            try
            {
                action();
                return ErrorMonad.VoidValue();
            }
            catch (Exception e)
            {
                return ErrorMonad.Error(e);
            }
        }

        /// <summary>
        /// Tries to run a function and wraps it as an <see cref="IErrorMonad{T}"/> value
        /// </summary>
        /// <param name="func">The function to be ran</param>
        /// <returns>An instance of <see cref="ErrorMonad{T}"/> (in value case result of func)</returns>
        public static IErrorMonad<T> Try<T>(Func<T> func)
        {
            try
            {
                // The func runs inside the try, so an exception from it becomes an error result.
                // Unit itself only wraps the value it is given.
                return ErrorMonad.Unit(func());
            }
            catch (Exception e)
            {
                return ErrorMonad.Error<T>(e);
            }
        }

        /// <summary>
        /// Combines two error monads "horizontally" into one, passing on the error of the first one if it has one
        /// </summary>
        /// <typeparam name="T">Value type of the left monad</typeparam>
        /// <typeparam name="R">Value type of the resulting monad</typeparam>
        /// <param name="left">Monad to bind from</param>
        /// <param name="func">Function to bind in</param>
        /// <returns>Resulting monad</returns>
        public static IErrorMonad<R> Bind<T, R>(this IErrorMonad<T> left, Func<T, IErrorMonad<R>> func)
        {
            // Short-circuits: on error func is never called and the error is carried over as-is to
            // the new value type.
            if (!left.HasValue)
                return ErrorMonad.Error<R>(left.Error);

            return func(left.Value);
        }

        /// <summary>
        /// Combines two error monads "vertically" into one, passing on the error of the first one if it has one
        /// </summary>
        /// <typeparam name="R">Value type of the resulting monad</typeparam>
        /// <param name="left">Monad to combine with</param>
        /// <param name="right">Monad to combine into the result</param>
        /// <returns>Resulting monad</returns>
        public static IErrorMonad<R> Then<R>(this IErrorMonad left, Func<IErrorMonad<R>> right)
        {
            // Right is a factory so that it is evaluated only when left has succeeded.
            if (!left.HasValue)
                return ErrorMonad.Error<R>(left.Error);

            return right();
        }

        /// <summary>
        /// Maps the value of an <see cref="IErrorMonad{T}"/>, or passes an error
        /// </summary>
        /// <typeparam name="S">The value type of the source monad</typeparam>
        /// <typeparam name="T">The value type of the resulting monad</typeparam>
        /// <param name="left">The source monad</param>
        /// <param name="selector">The map function between the types</param>
        /// <returns>The resulting <see cref="IErrorMonad{T}"/></returns>
        public static IErrorMonad<T> Select<S, T>(this IErrorMonad<S> left, Func<S, T> selector) 
            => left.Bind(val => ErrorMonad.Unit(selector(val)));

        /// <summary>
        /// Maps the contents of an <see cref="IErrorMonad{T}"/> to a constant or passes an error
        /// </summary>
        /// <typeparam name="T">The value type of the resulting monad</typeparam>
        /// <param name="left">The source monad</param>
        /// <param name="selector">Maps to this constant</param>
        /// <returns>The resulting <see cref="IErrorMonad{T}"/></returns>
        public static IErrorMonad<T> Select<T>(this IErrorMonad left, Func<T> selector)
            => left.Then(() => ErrorMonad.Unit(selector()));

        /// <summary>
        /// Maps the contents of an <see cref="IErrorMonad{T}"/> to a constant or passes an error
        /// </summary>
        /// <typeparam name="T">The value type of the resulting monad</typeparam>
        /// <param name="left">The source monad</param>
        /// <param name="result">Maps to this constant</param>
        /// <returns>The resulting <see cref="IErrorMonad{T}"/></returns>
        public static IErrorMonad<T> Select<T>(this IErrorMonad left, T result) 
            => left.Then(() => ErrorMonad.Unit(result));

        /// <summary>
        /// Casts the value of an <see cref="IErrorMonad"/> instance to type <typeparamref name="T"/>, or passes an error.
        /// </summary>
        /// <param name="monad">Monad to cast the value of</param>
        /// <returns><see cref="IErrorMonad{T}"/> containing the cast value, or an error</returns>
        public static IErrorMonad<T> Cast<T>(this IErrorMonad monad)
        {
            if (!monad.HasValue)
                return Error<T>(monad.Error);

            // The cast runs outside any try, so a wrong type throws InvalidCastException here
            // instead of producing an error result.
            return Unit((T)monad.Value);
        }

        /// <summary>
        /// Turns a sequence of <see cref="IErrorMonad"/> instances into a single <see cref="IErrorMonad"/> instance.
        /// </summary>
        /// <param name="monads">Monads to evaluate</param>
        /// <returns>A single <see cref="IErrorMonad"/> instance containing a void value, or the first error</returns>
        public static IErrorMonad Sequence(this IEnumerable<IErrorMonad> monads)
        {
            foreach (var monad in monads)
            {
                // Stops at the first error, so later monads in a lazy sequence are never produced.
                if (!monad.HasValue)
                    return Error(monad.Error);
            }

            return VoidValue();
        }

        /// <summary>
        /// Turns a sequence of <see cref="IErrorMonad{T}"/> instances into a single instance containing a collection of results of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Element type of the collection</typeparam>
        /// <param name="monads">Monads to evaluate</param>
        /// <returns>A single <see cref="IErrorMonad{T}"/> instance containing a collection of results, or the first error</returns>
        public static IErrorMonad<ICountable<T>> Sequence<T>(this IEnumerable<IErrorMonad<T>> monads)
        {
            List<T> list = new List<T>();

            foreach (var monad in monads)
            {
                // Values are collected in source order; the first error discards everything
                // collected so far.
                if (monad.HasValue)
                    list.Add(monad.Value);
                else
                    return ErrorMonad.Error<ICountable<T>>(monad.Error);
            }

            return ErrorMonad.Unit(list.AsCountable());
        }

        /// <summary>
        /// Returns the result of the <paramref name="monad"/>, or throws the underlying <see cref="Exception"/>
        /// </summary>
        /// <typeparam name="T">Result type of the monad</typeparam>
        /// <param name="monad">Monad to read</param>
        /// <returns>Result of the monad</returns>
        /// <exception cref="Exception">Thrown when the monad has an error</exception>
        public static T ResultOrThrow<T>(this IErrorMonad<T> monad)
        {
            if (monad.HasError())
                throw monad.Error;

            return monad.Value;
        }

        /// <summary>
        /// Converts an <see cref="IUnion{L, R}"/> instance into an <see cref="IErrorMonad{T}"/> instance.
        /// </summary>
        /// <typeparam name="T">Type of the resulting <see cref="IErrorMonad{T}"/> instance</typeparam>
        /// <param name="union">Union to convert</param>
        /// <returns>An instance of <see cref="IErrorMonad{T}"/> class that contains either a value, or an exception</returns>
        public static IErrorMonad<T> ToError<T>(this IUnion<T, Exception> union) => union.Leave(Unit, Error<T>);
    }
}
