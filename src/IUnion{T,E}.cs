/*
 * A fully typed union that joins the typed value and typed error views.
 */
namespace Utilities
{
    public interface IUnion<out T, out E> : IUnionT<T>, IUnionE<E>
    {
    }
}
