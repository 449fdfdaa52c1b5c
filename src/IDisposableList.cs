using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// A produced set shown as a read-only binding list.
    /// </summary>
    public interface IDisposableList<T> : IDisposableSet<T>, IBindingList
    {
        new int Count { get; }
        new T this[int index] { get; }

        new bool Contains(object item);
        int IndexOf(T value);
        void CopyTo(T[] array, int index);
    }
}
