/*
 * Two timers. TaskTimer runs an async callback from a background loop that wakes once a second and
 * calls it when the interval in seconds has passed since the last successful run, or when a run
 * was requested. OneTimeTimer fires a callback once after a delay unless it is cancelled first,
 * and uses a lock so that firing and cancelling can't both happen.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Immutable;
using System.Timers;

namespace Utilities
{
    public class TaskTimer : IDisposable
    {
        private bool Disposed = false;
        public int Interval { get; private set; }
        private long LastTick = 0;
        private bool Expedite = false;

        /// <summary>
        /// Interval starts at 0, so nothing runs on schedule until Restart sets a positive
        /// interval; RunAgain and Restart still force a run.
        /// </summary>
        public TaskTimer(Func<Task> tick)
        {
            if (tick == null) throw new ArgumentNullException(nameof(tick));
            Task.Run(() => Run(tick));
            LastTick = CurrentTime;
        }

        private async Task Run(Func<Task> tick)
        {
            while (!Disposed)
            {
                // Reads as Expedite || (Interval > 0 && due). Times are whole seconds: with
                // Interval 60 and LastTick 1000, the next run comes at the first poll at or after
                // second 1060. LastTick is taken when a tick ends, so the gap counts from the end
                // of the previous run.
                if (Expedite || Interval > 0 && CurrentTime >= LastTick + Interval)
                {
                    // Cleared before the tick runs, so a request made during the tick causes
                    // another run.
                    Expedite = false;
                    try
                    {
                        await tick();
                        // LastTick is updated only after a successful tick; a failing tick is
                        // logged and retried on the next poll.
                        LastTick = CurrentTime;
                    }
                    catch (Exception ex)
                    {
                        SimpleLog.Log(new Exception("TaskTimer tick failed.", ex));
                    }
                }
                await Task.Delay(1000);
            }
        }

        public void Restart(int newInterval)
        {
            this.Interval = newInterval;
            this.Expedite = true;
        }

        private static long CurrentTime => DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

        public void RunAgain()
        {
            this.Expedite = true;
        }

        public void Dispose()
        {
            // Stops the loop only at its next check, up to a second later; a tick already running
            // is not cancelled.
            Disposed = true;
        }
    }

    public class OneTimeTimer
    {
        private bool TimerDisposed;
        private readonly Timer Timer;
        private readonly object Locker = new object();
        private readonly Action<OneTimeTimer> Callback;
        private bool Started;

        private OneTimeTimer(int interval, Action<OneTimeTimer> callback)
        {
            lock (Locker)
            {
                this.Callback = callback;

                Timer = new Timer(interval);
                Timer.AutoReset = false;
                Timer.Elapsed += Timer_Elapsed;
            }
        }

        public static OneTimeTimer Start(int interval, Action<OneTimeTimer> callback)
        {
            var timer = new OneTimeTimer(interval, callback);
            timer.Start();
            return timer;
        }

        private void Start()
        {
            Started = true;
            Timer.Start();
        }

        private void DisposeTimer()
        {
            Timer.Elapsed -= Timer_Elapsed;
            Timer.Dispose();
            TimerDisposed = true;
        }


        /// <summary>
        /// Runs under Locker and disposes the timer after the callback, so a Cancel from another
        /// thread waits for the callback and then returns false; TimerDisposed keeps a late Elapsed
        /// from running the callback twice.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (Locker)
            {
                if (!TimerDisposed)
                {
                    Callback(this);
                    DisposeTimer();
                }
            }
        }

        /// <summary>
        /// Returns true only if it stopped the timer before it fired; once the timer has fired or
        /// been cancelled, it returns false.
        /// </summary>
        public bool Cancel()
        {
            lock (Locker)
            {
                if (!Started)
                {
                    throw new InvalidOperationException("Cannot cancel a non started timer.");
                }
                bool didCancel = false;
                if (!TimerDisposed)
                {
                    Timer.Stop();
                    DisposeTimer();
                    didCancel = true;
                }
                return didCancel;
            }
        }
    }
}
