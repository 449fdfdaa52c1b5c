/*
 * Runs the given action once, on the first Dispose call; every later call does nothing.
 */
using System;

namespace Utilities
{
    public class ExplicitDisposable : IDisposable
    {
        bool _Disposed;
        readonly Action DoDispose;

        public ExplicitDisposable(Action doDispose) =>
            DoDispose = doDispose;

        public void Dispose()
        {
            if (!_Disposed)
            {
                // The flag is set before the action runs, so a Dispose call made from inside that
                // action returns at once.
                _Disposed = true;
                DoDispose();
            }
        }

        public static IDisposable Create(Action action) => new ExplicitDisposable(action);

        public readonly static IDisposable Empty = Create(() => { return; });
    }
}
