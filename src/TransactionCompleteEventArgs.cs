/*
 * Event data reporting whether a finished transaction succeeded; the flag is fixed at
 * construction.
 */
using System;

namespace Utilities
{
    public class TransactionCompleteEventArgs : EventArgs
    {
        public bool Succeeded { get; }

        public TransactionCompleteEventArgs(bool succeeded)
        {
            Succeeded = succeeded;
        }
    }
}
