using System;

namespace Utilities
{
    /// <summary>
    /// A union whose error side is an exception.
    /// </summary>
    public interface IErrorMonad : IUnionE<Exception>
    {
    }
}
