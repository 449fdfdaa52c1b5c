using System;
using System.Threading.Tasks;

namespace Utilities
{
	/// <summary>
	/// Executes tasks in a chain serially, meaning the next executes when the first finishes.
	/// </summary>
	public class TaskSequence
	{
		/// <summary>
		/// Each new action chains onto this task, so actions run one at a time in the order they
		/// were added.
		/// </summary>
		private Task _previousTask;
		private readonly object _previousTaskMonitor = new object();

		public TaskSequence()
		{
			_previousTask = Task.CompletedTask;
		}

		public void Append(Action action)
		{
			lock (_previousTaskMonitor) {

				// Replacing the task under the lock keeps two concurrent Appends from both
				// chaining to the same task.
				_previousTask = _previousTask
					.ContinueWith(task => {
						try {
							action();
						}
						catch (Exception ex) {
							// The exception is logged and swallowed, so one failure does not stop
							// later actions.
							SimpleLog.Log(new Exception("TaskSequence Failed.", ex));
						}
					});
			}
		}
	}
}
