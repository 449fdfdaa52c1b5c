/*
 * Exception carrying a cancellation source; IsCancelled records whether cancellation had been
 * requested when the exception was constructed, not later.
 */
using System;
using System.Threading;

namespace Utilities
{
    public class CancellationException : Exception
    {
        public readonly CancellationTokenSource Token;
        public readonly bool IsCancelled;

        public CancellationException(CancellationTokenSource token, string msg) : base(msg)
        {
            Token = token;
            IsCancelled = token.IsCancellationRequested;
        }
    }
}
