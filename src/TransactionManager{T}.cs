/*
 * Collects changes of type T in an immutable list across nested transactions and applies them
 * once, when the outermost transaction commits. Begin, commit and rollback are private and are
 * reached through the nested UnsafeTransactionManager that is passed to each Transaction. Depth
 * counts the open levels. Failed records that a rollback happened inside the current outermost
 * transaction, and it turns every later commit into a rollback. When Depth returns to zero,
 * TransactionComplete is raised first. The handlers registered at each begin then get Commit in
 * registration order or Rollback in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Utilities
{
    public abstract class TransactionManager<T> : ITransactionManager
    {
        private readonly UnsafeTransactionManager UnsafeManager;
        private readonly List<TransactionHandlers> TransactionHandlers = new List<TransactionHandlers>();
        /// <summary>
        /// Each AddChange replaces this reference with a new list; the list is reset to empty only
        /// when an outermost transaction begins.
        /// </summary>
        private IImmutableList<T> ChangeList;
        private int Depth;
        /// <summary>
        /// Set by any rollback at any depth and cleared only when a new outermost transaction
        /// begins.
        /// </summary>
        private bool Failed;

        public TransactionManager()
        {
            UnsafeManager = new UnsafeTransactionManager(this);
        }

        protected abstract void ApplyChangeList(IImmutableList<T> changeList);

        public event TransactionCompleteEventHandler TransactionComplete;

        public bool InTransaction => Depth != 0;

        private void BeginTransaction(Transaction transaction)
        {
            // State is reset only at the outermost level, so nested transactions keep adding to
            // the same change list and handler list.
            if (Depth == 0)
            {
                Failed = false;
                ChangeList = ImmutableList.Create<T>();
                // Handlers from a finished transaction stay in the list until the next outermost
                // begin clears them.
                TransactionHandlers.Clear();
            }

            var handlers = transaction.Handlers;
            if (handlers != null)
            {
                TransactionHandlers.Add(handlers);
            }

            Depth += 1;
        }

        private void CommitTransaction()
        {
            if (Depth == 0)
            {
                throw new InvalidOperationException("Not in a transaction.");
            }
            // Once a nested transaction has rolled back, a commit at any depth rolls back instead,
            // so the outermost one reports failure and runs the handlers' Rollback.
            if (Failed)
            {
                // RollbackTransaction decrements Depth itself, so the return prevents a second
                // decrement. Example: outer begin gives depth 1, inner begin 2, inner rollback
                // sets Failed and gives 1, and the outer commit then rolls back to 0 and reports
                // false.
                RollbackTransaction();
                return;
            }
            // Only the outermost commit applies changes.
            if (Depth == 1)
            {
                // This runs before the decrement, so InTransaction is still true while the changes
                // are applied; if ApplyChangeList throws, Depth stays at 1.
                ApplyChangeList(ChangeList);
            }

            Depth -= 1;
            if (Depth == 0)
            {
                // Listeners are raised before the handlers' Commit.
                OnTransactionComplete(new TransactionCompleteEventArgs(true));
                foreach (var transactionHandler in TransactionHandlers)
                {
                    transactionHandler.Commit();
                }
            }
        }

        private void RollbackTransaction()
        {
            if (Depth == 0)
            {
                throw new InvalidOperationException("Not in a transaction.");
            }

            Failed = true;

            Depth -= 1;
            if (Depth == 0)
            {
                OnTransactionComplete(new TransactionCompleteEventArgs(false));
                // Handlers are undone in reverse order, so the most recently registered one rolls
                // back first.
                for (var i = TransactionHandlers.Count - 1; i >= 0; i -= 1)
                {
                    TransactionHandlers[i].Rollback();
                }
            }
        }

        protected virtual void OnTransactionComplete(TransactionCompleteEventArgs args)
        {
            TransactionComplete?.Invoke(this, args);
        }

        protected void AddChange(T change)
        {
            // The lambda reads ChangeList when it runs, not when AddChange is called, and stores
            // the extended list back into the field.
            this.PerformTransaction(() => ChangeList = ChangeList.Add(change));
        }

        protected void AddChanges(IEnumerable<T> changes)
        {
            this.PerformTransaction(() => ChangeList = ChangeList.AddRange(changes));
        }

        /// <summary>
        /// A null handlers argument means nothing is registered when the transaction begins.
        /// </summary>
        public ITransaction CreateTransaction(TransactionHandlers handlers = null)
        {
            return new Transaction(UnsafeManager, handlers);
        }

        private class UnsafeTransactionManager : IUnsafeTransactionManager
        {
            private readonly TransactionManager<T> TransactionManager;

            public UnsafeTransactionManager(TransactionManager<T> transactionManager)
            {
                TransactionManager = transactionManager;
            }

            public void BeginTransaction(Transaction transaction) => TransactionManager.BeginTransaction(transaction);

            public void CommitTransaction() => TransactionManager.CommitTransaction();

            public void RollbackTransaction() => TransactionManager.RollbackTransaction();
        }
    }
}
