/*
 * Typed event data that redeclares the old items and the changes with T.
 */
namespace Utilities
{
    public interface ISetChangedEventArgs<out T> : ISetChangedEventArgs
    {
        new IImmutableCollection<T> OldItems { get; }
        new IImmutableCollection<ISetChangeInfo<T>> Changes { get; }
    }
}
