/*
 * Pairs a resource with a release callback; Dispose runs the callback only on its first call, and
 * later calls do nothing.
 */
using System;

namespace Utilities
{
    public class SemaphoreQueueItem<T> : IDisposable
    {
        private bool Disposed;
        private readonly Action Release;
        public readonly T Resource;

        public SemaphoreQueueItem(Action release, T resource)
        {
            Release = release;
            Resource = resource;
        }

        public void Dispose()
        {
            if (!Disposed)
            {
                Disposed = true;
                Release();
            }
        }
    }
}
