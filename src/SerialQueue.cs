using System;
using System.Threading;
using System.Threading.Tasks;

namespace Utilities {
	/// <summary>
	/// Holds one queued action and the token source used to cancel it while it runs.
	/// </summary>
	public class SerialTaskInfo{
		/// <summary>
		///  A CTS that's populated while Action is running.
		///  Null while in pendind status.
		///  It should be disposed after the task is finished.
		/// </summary>
		CancellationTokenSource Source;

		/// <summary>
		/// Set by Cancel, so a task cancelled while pending starts with its token cancelled.
		/// </summary>
		bool Cancelled;

		/// <summary>
		/// Mutex for accessing Source
		/// </summary>
		object SourceLocker = new object();

		/// <summary>
		/// The task created from Action
		/// </summary>
		public readonly Task<bool> Task;

		public SerialTaskInfo(ConcurrentRequestPile requestPile, Func<CancellationToken, bool> action, Func<Func<bool>, Task<bool>> createTask) {
			// The request is registered only when the action starts, so HasPending tracks running
			// work.
			Task = createTask(() => {
				// Make a new CTS for the task and register a request.
				var nSource = new CancellationTokenSource();
				var nRequest = requestPile.CreateRequest(new RequestExcuse("Serial Task"));
				try {
					// Make the CTS visible to external functions through Cancel method.
					lock (SourceLocker) {
						Source = nSource;
						if (Cancelled) nSource.Cancel();
					}
					// Execute the task.
					return action(nSource.Token);
				}
				finally {
					// Invalidate the CTS and let Cancel know it's dead.
					lock (SourceLocker) {
						// Clearing Source under the same lock as Cancel keeps Cancel from using a
						// disposed source.
						Source = null;
						nSource.Dispose();
						nRequest.Dispose();
					}
				}
			});
		}

		/// <summary>
		/// Cancel the task if the task's running; a pending task gets a cancelled token when it starts.
		/// </summary>
		public void Cancel() {
			lock (SourceLocker) {
				Cancelled = true;
				Source?.Cancel();
			}
		}
	}

	public class SerialQueue{
		/// <summary>
		/// A weak reference, so a finished task that nobody holds can be collected; the next one
		/// then starts fresh through Task.Run.
		/// </summary>
		WeakReference<SerialTaskInfo> LastTaskInfo;

		/// <summary>
		/// Indicate if there's any pending task.
		/// </summary>
		public bool HasPending => _HasPendingProperty.Value;
		readonly IProperty<bool> _HasPendingProperty;
		public IPropertySource<bool> HasPendingProperty => _HasPendingProperty;

		readonly ConcurrentRequestPile RequestPile = new ConcurrentRequestPile();

		/// <summary>
		/// Mutex for LastTaskInfo
		/// </summary>
		readonly object Locker = new object();

		public SerialQueue() {
			_HasPendingProperty = Property.FromValue(false);
			// Subscribe to the event so that we update HasPending.
			RequestPile.Any += (s, e) => _HasPendingProperty.Value = true;
			RequestPile.Empty += (s, e) => _HasPendingProperty.Value = false;
		}

		/// <summary>
		/// Enqueue a cancellable action. The task will be an actual Task if no tasks are running,
		/// or a continuation which cancel current running task.
		/// </summary>
		Task<bool> Enqueue(Func<CancellationToken, bool> cancellableAction) {
			lock (Locker) {
				// Cancel the running task if it still exists.
				SerialTaskInfo oldInfo;
				SerialTaskInfo newInfo;
				if (LastTaskInfo != null && LastTaskInfo.TryGetTarget(out oldInfo)) {
					// Adding a new task cancels the one before it, so only the newest action is
					// let run to the end.
					oldInfo.Cancel();
					// The new action waits for the old task to end, whether it finished or was
					// cancelled.
					newInfo = new SerialTaskInfo(RequestPile, cancellableAction,
						action => oldInfo.Task.ContinueWith(_ => action())
					);
				}
				else {
					newInfo = new SerialTaskInfo(RequestPile, cancellableAction,
						action => Task.Run(() => action())
					);
				}
				LastTaskInfo = new WeakReference<SerialTaskInfo>(newInfo);

				return newInfo.Task;
			}
		}

		/// <summary>
		/// Enqueue a functional task. The task will be an actual Task if no tasks are running,
		/// or a continuation which cancel current running task.
		/// </summary>
		Task<bool> Enqueue(Func<CancellationToken, Task<bool>> getTask) {
			// Blocks the worker thread until the returned task ends.
			return Enqueue(ct => getTask(ct).Result);
		}

		/// <summary>
		/// Enqueue a functional task. The task will be an actual Task if no tasks are running,
		/// or a continuation which cancel current running task.
		/// </summary>
		public Task<bool> Enqueue(Func<CancellationToken, Task> getTask) {
			return Enqueue(async ct => {
				await getTask(ct);
				return true;
			});
		}
	}
}
