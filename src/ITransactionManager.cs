/*
 * Creates transactions, optionally with handlers, tells whether one is open, and raises
 * TransactionComplete.
 */
namespace Utilities
{
    public interface ITransactionManager
    {
        bool InTransaction { get; }

        event TransactionCompleteEventHandler TransactionComplete;

        ITransaction CreateTransaction(TransactionHandlers handlers = null);
    }
}
