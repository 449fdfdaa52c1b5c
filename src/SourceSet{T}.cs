using System;

namespace Utilities
{
    /// <summary>
    /// Each Produce calls the factory, so every caller gets a set of its own to dispose.
    /// </summary>
    public class SourceSet<T> : ISourceSet<T>
    {
        private readonly Func<IDisposableSet<T>> _Produce;

        public SourceSet(Func<IDisposableSet<T>> produce)
        {
            this._Produce = produce;
        }

        public IDisposableSet<T> Produce() => this._Produce();
    }
}
