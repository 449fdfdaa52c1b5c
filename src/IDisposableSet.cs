/*
 * An observable set that the caller also disposes, with no members of its own.
 */
using System;

namespace Utilities
{
    public interface IDisposableSet<out T> : IObservableSet<T>, IDisposable
    {
    }
}
