/*
 * A typed error monad: either a T value or an Exception.
 */
using System;

namespace Utilities
{
    public interface IErrorMonad<out T> : IErrorMonad, IUnion<T, Exception>
    {
    }
}
