/*
 * A value of type T tagged with the ValueType that says when it is computed.
 */
namespace Utilities
{
    public interface IValue<out T>
    {
        ValueType Type { get; }
        T Value { get; }
    }
}
