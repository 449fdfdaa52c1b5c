/*
 * A typed optional value: either a T or Void on the empty side.
 */
namespace Utilities
{
    public interface IMaybe<out T> : IMaybe, IUnion<T, Void>
    {
    }
}
