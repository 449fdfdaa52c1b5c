/*
 * Combines Maybe and ErrorMonad into three states: Nothing for no result, Just of an error, and
 * Just of a value. Read and Do branch over all three with one handler each, and Bind feeds a value
 * into the next step while passing errors and emptiness through.
 */
using System;
using System.Linq;

namespace Utilities
{
	public static class MaybeError
	{
		public static IMaybe<IErrorMonad<T>> Value<T>(T value)
		{
			return Maybe.Just(ErrorMonad.Unit(value));
		}

		public static IMaybe<IErrorMonad<T>> Empty<T>()
		{
			return Maybe.Nothing<IErrorMonad<T>>();
		}

		public static IMaybe<IErrorMonad<T>> Error<T>(Exception exception)
		{
			return Maybe.Just<IErrorMonad<T>>(ErrorMonad.Error<T>(exception));
		}

		public static T Read<S, T>(
			this IMaybe<IErrorMonad<S>> maybeError, 
			Func<S, T> onValue, 
			Func<Exception, T> onError, 
			Func<T> onEmpty)
		{
			return (
				from errorMonad in maybeError
				select ErrorMonad.Read(errorMonad, onValue, onError))
				.Else(onEmpty);
		}

		public static void Do<T>(
			this IMaybe<IErrorMonad<T>> maybeError, 
			Action<T> onValue, 
			Action<Exception> onError, 
			Action onEmpty)
		{
			maybeError
				.Do(errorMonad => errorMonad.Do(onValue, onError))
				.ElseDo(onEmpty);
		}

		/// <summary>
		/// An error is rewrapped as an error of type T, because the incoming one is typed by S.
		/// </summary>
		public static IMaybe<IErrorMonad<T>> Bind<S, T>(this IMaybe<IErrorMonad<S>> maybeError, Func<S, IMaybe<IErrorMonad<T>>> selector)
		{
			return maybeError.And(errorMonad =>
				errorMonad.Read(
					value => selector(value),
					error => MaybeError.Error<T>(error))
			);
		}
	}
}
