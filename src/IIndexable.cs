/*
 * Count plus access by index, without also being an IEnumerable.
 */
namespace Utilities
{
    public interface IIndexable<out T>
    {
        int Count { get; }
        T this[int index] { get; }
    }
}
