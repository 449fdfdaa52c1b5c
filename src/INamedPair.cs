/*
 * A value of type T paired with a string name.
 */
namespace Utilities
{
    public interface INamedPair<out T>
    {
        string Name { get; }
        T Value { get; }
    }
}
