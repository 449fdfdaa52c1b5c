/*
 * Adds a typed Error that hides IUnion's object-typed one.
 */
namespace Utilities
{
    public interface IUnionE<out E> : IUnion
    {
        new E Error { get; }
    }
}
