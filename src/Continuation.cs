using System;
using static Utilities.ErrorMonad;
using static Utilities.Union;
using static Utilities.LinkedList;

namespace Utilities
{
	/// <summary>
	/// A library of extension methods that operate on asynchronous functions.
	/// An asynchronous function takes a single argument, which is a callback function.
	/// The callback function takes a single argument, which is a monad of type IErrorMonad.
	/// This allows asynchronous function to deliver either a value (which is the IMonad value),
	/// or an error (which is the IMonad error).
	/// </summary>
	public static class Continuation
	{
		/// <summary>
		/// Delivers the value synchronously, on the caller's thread, each time the returned
		/// function is run.
		/// </summary>
		public static Action<Action<IErrorMonad<T>>> Unit<T>(T value) =>
			receiveErrorMonadT => receiveErrorMonadT(ErrorMonad.Unit(value));

		public static Action<Action<IErrorMonad<T>>> Error<T>(Exception exception) =>
			receiveErrorMonadT => receiveErrorMonadT(ErrorMonad.Error<T>(exception));

		public static Action<Action<IErrorMonad<T>>> Create<T>(Action<Action<T>, Action<Exception>> source) =>
			receiveErrorMonadT => source(v => receiveErrorMonadT(ErrorMonad.Unit(v)), e => receiveErrorMonadT(ErrorMonad.Error<T>(e)));

		/// <summary>
		/// The func runs again on every run of the result and is not wrapped in a try, so an
		/// exception it throws reaches the caller rather than the callback.
		/// </summary>
		public static Action<Action<IErrorMonad<T>>> Create<T>(Func<IErrorMonad<T>> func) =>
			receiveErrorMonadT => receiveErrorMonadT(func());

		public static Action<Action<IErrorMonad<T>>> Create<T>(IErrorMonad<T> errorMonad) =>
			receiveErrorMonadT => receiveErrorMonadT(errorMonad);

		/// <summary>
		/// Builds the inner asynchronous function afresh for each run, so side effects in func
		/// repeat on every run.
		/// </summary>
		public static Action<Action<IErrorMonad<T>>> Create<T>(Func<Action<Action<IErrorMonad<T>>>> func) =>
			receiveErrorMonadT => func()(receiveErrorMonadT);

		public static Action<Action<IErrorMonad<T>>> Try<T>(Action<Action<T>> action) =>
			receiveErrorMonadT =>
			{
				// Only exceptions thrown synchronously while the action runs, before it delivers its
				// value, become error monads; one thrown by the callback itself reaches the caller,
				// and a callback invoked later from another thread is outside this try.
				var delivered = false;
				try
				{
					action(t => { delivered = true; receiveErrorMonadT(ErrorMonad.Unit(t)); });
				}
				catch (Exception e) when (!delivered) { receiveErrorMonadT(ErrorMonad.Error<T>(e)); }
			};

		public static Action<Action<IErrorMonad<T>>> Try<T>(Func<Action<Action<T>>> func) => 
			Try<T>(callback => func()(callback));

		public static Action<Action<IErrorMonad<T>>> Try<T>(Action<Action> source, T value) =>
			Try<T>(callback => source(() => callback(value)));

		public static Action<Action<IErrorMonad<Void>>> Try(Action<Action> source) =>
			Try(source, Void.Instance);

		public static Action<Action<IErrorMonad<T>>> Try<T>(Func<T> func) =>
			Try<T>(callback => callback(func()));

		public static Action<Action<IErrorMonad<Void>>> Try(Action action) =>
			Try<Void>(callback => { action(); callback(Void.Instance); });

		public static Action<Action<IErrorMonad<T>>> Try<P1, T>(Action<P1, Action<T>> function, P1 p1) =>
			Try<T>(callback => function(p1, callback));

		public static Action<Action<IErrorMonad<Void>>> Try<P1>(Action<P1, Action> function, P1 p1) =>
			Try<Void>(callback => function(p1, () => callback(Void.Instance)));

		public static Action<Action<IErrorMonad<T>>> Try<P1, P2, T>(Action<P1, P2, Action<T>> function, P1 p1, P2 p2) =>
			Try<T>(callback => function(p1, p2, callback));

		public static Action<Action<IErrorMonad<Void>>> Try<P1, P2>(Action<P1, P2, Action> function, P1 p1, P2 p2) =>
			Try<Void>(callback => function(p1, p2, () => callback(Void.Instance)));

		/// <summary>
		/// The workhorse of asynchronous functions, which binds an asynchronous function
		/// to a method which, itself, returns an asynchronous
		/// </summary>
		/// <param name="source">The source asynchronous function</param>
		/// <param name="selector">The selector method</param>
		public static Action<Action<IErrorMonad<T>>> Bind<S, T>(
			this Action<Action<IErrorMonad<S>>> source, Func<S, Action<Action<IErrorMonad<T>>>> selector) =>
		receiveErrorMonadT =>
			source(errorMonadS => errorMonadS.Read(selector, Error<T>)(receiveErrorMonadT));

		public static Action<Action<IErrorMonad>> Bind<S>(
			this Action<Action<IErrorMonad<S>>> source, Func<S, Action<Action<IErrorMonad>>> selector) =>
		receiveErrorMonadT =>
			source(errorMonadS => errorMonadS.Read(selector, Error<Void>)(receiveErrorMonadT));

		public static Action<Action<IErrorMonad<T>>> Bind<T>(
			this Action<Action<IErrorMonad>> source, Func<object, Action<Action<IErrorMonad<T>>>> selector) =>
		receiveErrorMonadT =>
			source(errorMonadS => errorMonadS.Read(selector, Error<T>)(receiveErrorMonadT));

		public static Action<Action<IErrorMonad>> Bind(
			this Action<Action<IErrorMonad>> source, Func<object, Action<Action<IErrorMonad>>> selector) =>
		receiveErrorMonadT =>
			source(errorMonadS => errorMonadS.Read(selector, Error<Void>)(receiveErrorMonadT));

		/// <summary>
		/// The source value is ignored; selector runs only when source succeeds.
		/// </summary>
		public static Action<Action<IErrorMonad<T>>> Then<T>(
			this Action<Action<IErrorMonad>> source,
			Action<Action<IErrorMonad<T>>> selector) =>
		receiveErrorMonadT =>
			source(errorMonadS => errorMonadS.Read(o => selector, Error<T>)(receiveErrorMonadT));

		public static Action<Action<IErrorMonad>> Then(
			this Action<Action<IErrorMonad>> source,
			Action<Action<IErrorMonad>> selector) =>
		receiveErrorMonadT =>
			source(errorMonadS => errorMonadS.Read(o => selector, Error<Void>)(receiveErrorMonadT));

		public static Action<Action<IErrorMonad<T>>> Select<S, T>(
			this Action<Action<IErrorMonad<S>>> source,
			Func<S, IErrorMonad<T>> selector) =>
			source.Bind(s => Create<T>(() => selector(s)));

		public static Action<Action<IErrorMonad<T>>> TrySelect<S, T>(
			this Action<Action<IErrorMonad<S>>> source,
			Func<S, T> selector) =>
			source.Bind(s => Try<T>(() => selector(s)));

		public static Action<Action<IErrorMonad<T>>> TrySelect<T>(
			this Action<Action<IErrorMonad>> source,
			Func<object, T> selector) =>
			source.Bind(s => Try<T>(() => selector(s)));

		public static Action<Action<IErrorMonad<T>>> TrySelect<T>(
			this Action<Action<IErrorMonad>> source,
			Func<T> selector) =>
			source.Then(Try<T>(selector));

		public static Action<Action<IErrorMonad<T>>> Select<T>(
			this Action<Action<IErrorMonad>> source,
			T result) =>
			source.Then(Unit<T>(result));

		public static Action<Action<IErrorMonad<T>>> TryDo<T>(
			this Action<Action<IErrorMonad<T>>> source, Action<T> action) =>
			source.TrySelect(t => { action(t); return t; });

		public static Action<Action<IErrorMonad<T>>> TryDo<T>(
			this Action<Action<IErrorMonad<T>>> source, Action action) =>
			source.TrySelect(t => { action(); return t; });

		public static Action<Action<IErrorMonad<Void>>> TryDo(
			this Action<Action<IErrorMonad>> source, Action action) =>
			source.TrySelect(() => { action(); return Void.Instance; });

		/// <summary>
		/// A failed cast is delivered as an error monad instead of being thrown.
		/// </summary>
		public static Action<Action<IErrorMonad<T>>> TryCast<T>(
			this Action<Action<IErrorMonad>> source) =>
			source.TrySelect(o => (T)o);

		/// <summary>
		/// Runs the steps in list order, folding each value into the seed. An empty list yields the
		/// seed.
		/// </summary>
		public static Action<Action<IErrorMonad<T>>> Aggregate<S, T>(
			this ILinkedList<Action<Action<IErrorMonad<S>>>> sources,
			T seed, Func<T, S, IErrorMonad<T>> aggregator) =>
		receiveValue =>
		{
			var locker = new Object();

			// A step that completes synchronously is folded here and the loop moves on, so long
			// synchronous chains do not grow the stack.
			while (!sources.IsEmpty)
			{
				// Whichever side reaches a step first sets this flag under the lock. If the
				// callback runs while Head is still executing, it stores the result for the loop.
				// If the loop gets there first, it returns and hands the rest of the list to the
				// later callback.
				var handledOrReturned = false;
				sources.Head(head =>
				{
					// Monitor locks are reentrant, so a callback that runs synchronously on this
					// thread can take the lock again.
					lock (locker)
					{
						head.Bind(headValue => aggregator(seed, headValue).Do(result =>
							{
								if (handledOrReturned)
									Aggregate(sources.Tail, result, aggregator)(receiveValue);
								else
								{
									seed = result;
									handledOrReturned = true;
								}
							}))
						.ElseDo(error => receiveValue(ErrorMonad.Error<T>(error)));
					}
				});
				// If no result arrived synchronously, the step was either asynchronous or failed.
				// In both cases the loop stops here, so the seed is never reported after an error.
				lock (locker)
				{
					if (handledOrReturned)
						sources = sources.Tail;
					else
					{
						handledOrReturned = true;
						return;
					}
				}
			}
			receiveValue(ErrorMonad.Unit(seed));
		};

		public static Action<Action<IErrorMonad<T>>> TryAggregate<S, T>(
			this ILinkedList<Action<Action<IErrorMonad<S>>>> sources,
			T seed, Func<T, S, T> aggregator) =>
			sources.Aggregate(seed, (t, s) => ErrorMonad.Try(() => aggregator(t, s)));

		/// <summary>
		/// Each value is prepended with Cons, so the last step to run ends up first in the result
		/// list.
		/// </summary>
		public static Action<Action<IErrorMonad<ILinkedList<T>>>> Sequence<T>(
			this System.Collections.Generic.IEnumerable<Action<Action<IErrorMonad<T>>>> sources) =>
			LinkedList.FromEnumerableReverse(sources)
			.Aggregate(LinkedList.Empty<T>(), (l, v) => ErrorMonad.Unit(Cons(v, l)));

		/// <summary>
		/// Runs the some asynchronous function as a procedure.
		/// </summary>
		/// <param name="source">An asynchronous function.</param>
		/// <param name="callback">An error monad action, which will handle the value or exception.</param>
		public static void Run<T>(this Action<Action<IErrorMonad<T>>> source, Action<IErrorMonad<T>> callback) =>
			source(callback);

		/// <summary>
		/// Runs the some asynchronous function as a procedure.
		/// </summary>
		/// <param name="source">An asynchronous function.</param>
		/// <param name="ifValue">A value handler.</param>
		/// <param name="ifError">An exception handler.</param>
		public static void Run<T>(this Action<Action<IErrorMonad<T>>> source,
			Action<T> ifValue, Action<Exception> ifError) =>
		source(errorMonadT => errorMonadT.Do(ifValue, ifError));
	}
}
