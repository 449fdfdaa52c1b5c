/*
 * An observable set that also accepts single-item Add, Remove and Replace.
 */
namespace Utilities
{
    public interface IEditableSet<T> : IObservableSet<T>, IEditable<T>
    {
    }
}
