/*
 * Editing contract for adding, removing or replacing a single item.
 */
namespace Utilities
{
    public interface IEditable<T>
    {
        void Add(T item);
        void Remove(T item);
        void Replace(T oldItem, T newItem);
    }
}
