/*
 * A typed view of a set change, hiding the object-typed items behind T ones.
 */
namespace Utilities
{
    public interface ISetChangeInfo<out T> : ISetChangeInfo
    {
        new T OldItem { get; }
        new T NewItem { get; }
    }
}
