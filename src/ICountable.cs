using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A sequence with a known length whose items can also be read by index.
    /// </summary>
    public interface ICountable<out T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
    }
}
