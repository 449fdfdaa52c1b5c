/*
 * Handler signature for ITransactionManager's TransactionComplete event.
 */
namespace Utilities
{
    public delegate void TransactionCompleteEventHandler(object sender, TransactionCompleteEventArgs e);
}
