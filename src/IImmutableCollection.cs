/*
 * A covariant read-only sequence that also reports its Count.
 */
using System.Collections.Generic;

namespace Utilities
{
    public interface IImmutableCollection<out T> : IEnumerable<T>
    {
        int Count { get; }
    }
}
