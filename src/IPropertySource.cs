using System;

namespace Utilities
{
    /// <summary>
    /// A readable value that tells its subscribers when it may have changed.
    /// </summary>
    public interface IPropertySource<out T>
    {
        T Value { get; }

        /// <summary>
        /// The observer is called on each change; disposing the result detaches it.
        /// </summary>
        IDisposable RawSubscribe(Action rawObserver);
    }
}
