/*
 * Tracks outstanding requests and raises events when the set of outstanding requests becomes
 * non-empty and when it becomes empty again. ConcurrentRequestPile keeps requests in a dictionary
 * keyed by id under locks; each request registers itself when created and unregisters once, on
 * Dispose or on timeout. RequestPile is a lock-free counterpart built on a HashSet, and its
 * Propagation keeps one request open on a target pile while a source pile is non-empty.
 * TemporaryChanges keeps a list of disposable entries, each present from construction until
 * disposal, and exposes their data in insertion order.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
	public struct RequestExcuse
	{
		public readonly string Text;
		public readonly bool Log;

		public RequestExcuse(string text, bool log)
		{
			Text = text;
			Log = log;
		}

		public RequestExcuse(string text)
			: this(text, false)
		{
		}
	}

	public partial class ConcurrentRequestPile
	{
		//
		// We need this id because we need a way to refer to the object (as a value: number).
		// 
		private readonly object IdLocker = new object();
		/// <summary>
		/// Static, so ids are unique across all ConcurrentRequestPile instances; CreateRequest
		/// increments it with Interlocked, so the first id is 1.
		/// </summary>
		private static long LatestId = 0;

		private readonly object PendingLocker = new object();
		/// <summary>
		/// Add and Clear take this lock outside PendingLocker, so while Clear waits for the pile to
		/// empty no request can be added; Remove takes only PendingLocker, so disposals still get
		/// through.
		/// </summary>
		private readonly object AddPendingLocker = new object();
		private readonly Dictionary<long, Request> Pending = new Dictionary<long, Request>();

		/// <summary>
		/// Any fires when the count goes from zero to one, carrying the new request's excuse, and
		/// Empty when it drops to zero; both run while PendingLocker is held.
		/// </summary>
		public event EventHandler<RequestExcuse> Any;
		public event EventHandler Empty;
		public event EventHandler<string> RequestTimeout;

		public ICountable<string> RequestsInfo
		{
			get
			{
				return GetRequestsInfo();
			}
		}

        /// <summary>
        /// DebugLog is conditional on DEBUG, so in other builds its calls, including the message
        /// formatting, are dropped; this sink defaults to doing nothing.
        /// </summary>
        public Action <string> InternalDebugLog = _ => { };

        [System.Diagnostics.Conditional("DEBUG")]
        private void DebugLog(string msg)
        {
            InternalDebugLog(msg);
        }

        private void OnRequestTimeout(string givenExcuse)
		{
			RequestTimeout?.Invoke(this, givenExcuse);
		}

		private void Add(Request request)
		{
			lock(AddPendingLocker)
			{
				lock(PendingLocker)
				{
					// Dictionary.Add throws on a duplicate key; ids come from the shared counter.
					Pending.Add(request.Id, request);
					if(Pending.Count == 1)
					{
						Any?.Invoke(this, request.GivenExcuse);
					}

					this.DebugLog($"Request#{request.Id} added. Current count: {this.Pending.Count}");
				}
			}
		}

		private void Remove(long id, bool timingOut = false)
		{
			lock(PendingLocker)
			{
				Pending.Remove(id);
				if(Pending.Count == 0)
				{
					Empty?.Invoke(this, EventArgs.Empty);
				}
				this.DebugLog($"Request#{id} deleted. Current count: {this.Pending.Count}");
			}
		}

		private ICountable<string> GetRequestsInfo()
		{
			lock(PendingLocker)
			{
				// Each entry reads as the id and the excuse text separated by " | ", taken from
				// Request.Excuse.
				return Pending.Values
					.Select(v => v.Excuse)
					.ToCountable();
			}
		}

		public IDisposableRequest CreateRequest(RequestExcuse excuse, int timeout = 0)
		{
			var id = System.Threading.Interlocked.Increment(ref LatestId);
			// The Request constructor adds itself to the pile, so the returned request is already
			// pending; a timeout of zero or less starts no timer.
			return new Request(this, id, timeout, excuse);
		}

		private bool TryGetRequest(long id, out Request request)
		{
			lock(PendingLocker)
			{
				return Pending.TryGetValue(id, out request);
			}
		}

		public void DisposeRequest(long id)
		{
			Request request;
			// Ids that are unknown or already removed are ignored.
			if(TryGetRequest(id, out request))
			{
				request.Dispose();
			}
		}

		public void Clear()
		{
			// Starts as a completed task so the Wait below returns at once when nothing is
			// pending.
			System.Threading.Tasks.Task emptied = System.Threading.Tasks.Task.FromResult(0);

			lock(AddPendingLocker)
			{
				lock(PendingLocker)
				{
					if (Pending.Count > 0)
					{
						// Subscribes to Empty before disposing anything so the final removal's
						// event is caught; the values are copied with ToList because each Dispose
						// removes its entry from Pending during the loop, re-entering
						// PendingLocker on the same thread.
						emptied = Tasks.WaitForEvent(handler => Empty += handler, handler => Empty -= handler, System.Threading.CancellationToken.None);
						foreach(var info in Pending.Values.ToList())
						{
							info.Dispose();
						}
					}
				}
				// Waits after PendingLocker is released but while AddPendingLocker is still held.
				emptied.Wait();
			}
		}
	}

	public partial class ConcurrentRequestPile
	{
		private class Request : IDisposableRequest
		{
			/// <summary>
			/// Checked and set under DisposeLock so that Remove runs at most once, whether Dispose
			/// is called by a caller or by the timer.
			/// </summary>
			private bool Disposed;
			private object DisposeLock = new object();
			private ConcurrentRequestPile Parent;

			public RequestExcuse GivenExcuse { get; }
			public long Id { get; }
			public string Excuse
			{
				get
				{
					return string.Format("{0} | {1}", Id, GivenExcuse.Text);
				}
			}

			public Request(ConcurrentRequestPile parent, long id, int timeout, RequestExcuse excuse)
			{
				Id = id;
				Parent = parent;
				GivenExcuse = excuse;

				parent.Add(this);

				if (timeout > 0)
				{
					OneTimeTimer.Start(timeout, timer => Dispose(true));
				}
			}

			private void Dispose(bool timedOut)
			{
				var alsoDispose = false;
				var raiseTimeout = false;
				lock (DisposeLock)
				{
					if (!Disposed)
					{
						Disposed = true;
						alsoDispose = true;

						if(timedOut)
                        {
                            raiseTimeout = true;
                        }
                    }
				}

				// Remove and the timeout event run outside DisposeLock.
				if (alsoDispose)
				{
                    Parent.Remove(Id, timedOut);
                }

                // Raised only when the timer won the race to dispose and the excuse asked for
                // logging; a request made with the one-argument RequestExcuse constructor has Log
                // false and never raises it.
                if(raiseTimeout && GivenExcuse.Log)
                {
                    Parent.OnRequestTimeout(GivenExcuse.Text);
                }
			}

			public void Dispose()
			{
				Dispose(false);
			}
		}
	}

	public class RequestPile : INotifyPropertyChanged
	{
		/// <summary>
		/// Unlike ConcurrentRequestPile, nothing here locks. Request does not override Equals, so
		/// the set holds each request object once by reference.
		/// </summary>
		private HashSet<Request> Requests = new HashSet<Request>();

		public bool IsEmpty
		{
			get
			{
				return Requests.Count == 0;
			}
		}

		public event EventHandler Any;
		public event EventHandler Empty;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The IsEmpty property change is announced before the Empty event.
		/// </summary>
		protected virtual void OnEmpty()
		{
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
			Empty?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnAny()
		{
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
			Any?.Invoke(this, EventArgs.Empty);
		}

		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(this, e);
		}

		public Propagation PropagateTo(RequestPile target)
		{
			return new Propagation(this, target);
		}

		public Request CreateRequest()
		{
			return new Request(this);
		}

        /// <summary>
        /// If the pile was empty this raises Any and then Empty; if it already held requests,
        /// neither fires.
        /// </summary>
        public void Poke()
        {
            // Not empty and then empty.
            new Request(this).Dispose();
        }

        public class Request : IDisposable
        {
            private RequestPile Parent;

            public Request(RequestPile parent)
            {
                Parent = parent;
                Parent.Requests.Add(this);
                // A count of one right after the add means the pile was empty before.
                if (Parent.Requests.Count == 1)
                {
                    Parent.OnAny();
                }
            }

            public virtual void Dispose()
            {
                Parent.Requests.Remove(this);
                if (Parent.Requests.Count == 0)
                {
                    Parent.OnEmpty();
                }
            }
        }

        public class Propagation : IDisposable
        {
            private Request _Request;
            private readonly RequestPile _Source;
            private readonly RequestPile _Target;

            public Propagation(RequestPile source, RequestPile target)
            {
                _Source = source;
                _Target = target;
                _Source.Any += _Source_Any;
                _Source.Empty += _Source_Empty;
                // When the source already has requests, its Any transition has already passed, so
                // it is replayed here to open the target request.
                if (!_Source.IsEmpty)
                {
                    _Source_Any(_Source, EventArgs.Empty);
                }
            }

            private void _Source_Any(object sender, EventArgs e)
            {
                _Request = new Request(_Target);
            }

            private void _Source_Empty(object sender, EventArgs e)
            {
                _Request.Dispose();
            }

            public void Dispose()
            {
                // Unsubscribing stops further mirroring of the source's transitions.
                _Source.Any -= _Source_Any;
                _Source.Empty -= _Source_Empty;
            }
        }
    }

    /// <summary>
    /// Each Change adds itself on construction and removes itself on Dispose, so the indexer, Count
    /// and enumeration reflect the Changes not yet disposed, in creation order.
    /// </summary>
    public class TemporaryChanges<T> : IEnumerable<T>, System.Collections.IEnumerable
    {
        public class Change : IDisposable
        {
            private readonly TemporaryChanges<T> Parent;
            public readonly T UserData;

            public Change(TemporaryChanges<T> parent, T userData)
            {
                Parent = parent;
                UserData = userData;
                Parent._Changes.Add(this);
            }
            public void Dispose()
            {
                // List.Remove takes the first equal entry; Change does not override Equals, so
                // that is this exact object.
                Parent._Changes.Remove(this);
            }
        }

        private List<Change> _Changes = new List<Change>();

        public T this[int index]
        {
            get
            {
                return _Changes[index].UserData;
            }
        }

        public int Count
        {
            get
            {
                return _Changes.Count;
            }
        }

        #region IEnumerable

        public System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            // Enumerates the live list, so creating or disposing a Change mid-enumeration makes
            // the List enumerator throw InvalidOperationException.
            return _Changes
                .Select(change => change.UserData)
                .GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
