using System;
using System.Threading;
using System.Threading.Tasks;

namespace Utilities {
	public static class Tasks {
		/// <summary>
		/// Returns the result of the first completed task.
		/// Danger: Runs all tasks no matter what.
		/// </summary>
		public static async Task<T> WhenAny<T>(params Task<T>[] tasks) {
			// Other tasks keep running; if the first finished task faulted, Result throws an
			// AggregateException.
			return (await Task.WhenAny(tasks)).Result;
		}

		
		/// <summary>
		/// Logs any exceptions wrapped in AggregateException to the SimpleLog
		/// </summary>
		public static void Forget(this Task task) {
			// Only faults are logged; cancelled or successful tasks are ignored.
			task.ContinueWith(t => SimpleLog.Log(new Exception("Forgotten task failed.", t.Exception)), TaskContinuationOptions.OnlyOnFaulted);
		}

		/// <summary>
		/// Waits for an event to occur then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task<TEventArgs> WaitForEventResult<TDelegate, TEventArgs>(
			Func<EventHandler<TEventArgs>, TDelegate> convert,
			Action<TDelegate> addHandler, Action<TDelegate> removeHandler,
			CancellationToken cancellationToken, Func<TEventArgs, bool> condition = null) {

			var tcs = new TaskCompletionSource<TEventArgs>();
			IDisposable ctReg = null;

			// The handler refers to itself so it can unhook itself, so it is assigned after it is
			// declared.
			TDelegate handler = default(TDelegate);
			handler = convert((s, e) => {
				// Events that fail the condition leave the handler in place to wait for the next
				// one.
				if (condition == null || condition(e)) {
					removeHandler(handler);
					ctReg?.Dispose();
					// TrySet is used because the event and cancellation can both fire; only the
					// first one counts.
					tcs.TrySetResult(e);
				}
			});

			// An event raised on another thread before this line is missed. The handler is added
			// before the cancellation is registered, so that a cancellation removes it.
			addHandler(handler);

			// If the token is already cancelled, this callback runs at once and removes the
			// handler.
			ctReg = cancellationToken.Register(() => {
				removeHandler(handler);
				ctReg?.Dispose();
				tcs.TrySetCanceled();
			});
			return tcs.Task;
		}

		/// <summary>
		/// Waits for an event to occur then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task<TEventArgs> WaitForEventResult<TEventArgs>(
			Action<EventHandler<TEventArgs>> addHandler,
			Action<EventHandler<TEventArgs>> removeHandler,
			CancellationToken cancellationToken, Func<TEventArgs, bool> condition = null) =>
			WaitForEventResult(h => h, addHandler, removeHandler, cancellationToken, condition);

		/// <summary>
		/// Waits for an event to occur then returns the given result.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task<TEventArgs> WaitForEventResult<TEventArgs>(
			Action<EventHandler<TEventArgs>> addHandler,
			Action<EventHandler<TEventArgs>> removeHandler,
			Func<TEventArgs, bool> condition = null) =>
			WaitForEventResult(h => h, addHandler, removeHandler, CancellationToken.None, condition);

		/// <summary>
		/// Waits for an event to occur then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task<TResult> WaitForEvent<TDelegate, TResult>(
			TResult result,
			Func<Action, TDelegate> convert,
			Action<TDelegate> addHandler, Action<TDelegate> removeHandler,
			CancellationToken cancellationToken, Func<bool> condition = null) {

			var tcs = new TaskCompletionSource<TResult>();
			IDisposable ctReg = null;

			TDelegate handler = default(TDelegate);
			handler = convert(() => {
				if (condition == null || condition()) {
					removeHandler(handler);
					ctReg?.Dispose();
					tcs.TrySetResult(result);
				}
			});

			addHandler(handler);

			ctReg = cancellationToken.Register(() => {
				removeHandler(handler);
				ctReg?.Dispose();
				tcs.TrySetCanceled();
			});
			return tcs.Task;
		}

		/// <summary>
		/// Waits for an event to occur then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task WaitForEvent<TDelegate>(
			Func<Action, TDelegate> convert,
			Action<TDelegate> addHandler, Action<TDelegate> removeHandler,
			CancellationToken cancellationToken, Func<bool> condition = null) =>
			WaitForEvent(false, convert, addHandler, removeHandler, cancellationToken, condition);

		/// <summary>
		/// Waits for an event with an EventHandler to occur then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task<TResult> WaitForEvent<TResult>(
			TResult result,
			Action<EventHandler> addHandler,
			Action<EventHandler> removeHandler,
			CancellationToken cancellationToken, Func<bool> condition = null) =>
			WaitForEvent(result, action => new EventHandler((s, e) => action()), addHandler, removeHandler, cancellationToken, condition);

		/// <summary>
		/// Waits for an event with an EventHandler then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task WaitForEvent(
			Action<EventHandler> addHandler,
			Action<EventHandler> removeHandler,
			CancellationToken cancellationToken, Func<bool> condition = null) =>
			WaitForEvent(action => new EventHandler((s, e) => action()), addHandler, removeHandler, cancellationToken, condition);

		/// <summary>
		/// Waits for an event with an EventHandler to occur then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task<TResult> WaitForEvent<TEventArgs, TResult>(
			TResult result,
			Action<EventHandler<TEventArgs>> addHandler,
			Action<EventHandler<TEventArgs>> removeHandler,
			CancellationToken cancellationToken, Func<bool> condition = null) =>
			WaitForEvent(result, action => new EventHandler<TEventArgs>((s, e) => action()), addHandler, removeHandler, cancellationToken, condition);

		/// <summary>
		/// Waits for an event with an EventHandler to then returns the given result.
		/// Optionally the wait can be canceled using a CancellationToken.
		/// Optionally add a condition to wait for using the 'condition' parameter.
		/// </summary>
		public static Task WaitForEvent<TEventArgs>(
			Action<EventHandler<TEventArgs>> addHandler,
			Action<EventHandler<TEventArgs>> removeHandler,
			CancellationToken cancellationToken, Func<bool> condition = null) =>
			WaitForEvent(action => new EventHandler<TEventArgs>((s, e) => action()), addHandler, removeHandler, cancellationToken, condition);
	}
}
