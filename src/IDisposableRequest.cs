/*
 * A disposable handle that carries a long Id.
 */
using System;

namespace Utilities
{
    public interface IDisposableRequest : IDisposable
    {
        long Id { get; }
    }
}
