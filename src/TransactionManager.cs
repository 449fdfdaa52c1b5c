/*
 * Runs a caller's action inside a transaction from the manager and commits only after the action
 * returns; if it throws, the using block disposes the transaction without committing.
 */
using System;

namespace Utilities
{
    public static class TransactionManager
    {
        public static void PerformTransaction(this ITransactionManager transactionManager, Action action, TransactionHandlers handlers = null)
        {  
            using (var transaction = transactionManager.CreateTransaction(handlers))
            {
                action();
                transaction.Commit();
            }
        }

        public static T PerformTransaction<T>(this ITransactionManager transactionManager, Func<T> action, TransactionHandlers handlers = null)
        { 
            using (var transaction = transactionManager.CreateTransaction(handlers))
            {
                // The result is held so Commit runs before it is returned.
                var ret = action();
                transaction.Commit();

                return ret;
            }
        }
    }
}
