/*
 * Adds a typed Value that hides IUnion's object-typed one.
 */
namespace Utilities
{
    public interface IUnionT<out T> : IUnion
    {
        new T Value { get; }
    }
}
