using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Immutable singly-linked list; Head and Tail throw on the empty list.
    /// </summary>
    public interface ILinkedList<out T> : IEnumerable<T>
    {
        bool IsEmpty { get; }
        T Head { get; }
        ILinkedList<T> Tail { get; }
    }
}
