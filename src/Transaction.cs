using System;

namespace Utilities {
	public interface ITransaction : IDisposable {
		void Commit();
		event EventHandler Disposed;
	}

	/// <summary>
	/// Begin, Commit and Rollback are called once per Transaction, in that order, with Rollback
	/// only if Commit was not called.
	/// </summary>
	public interface IUnsafeTransactionManager {
		void BeginTransaction(Transaction transaction);
		void CommitTransaction();
		void RollbackTransaction();
	}

	public class DummyUnsafeTransactionManager: IUnsafeTransactionManager {
		public void BeginTransaction(Transaction transaction) { }
		public void CommitTransaction() { }
		public void RollbackTransaction() { }
	}

	public class TransactionHandlers {
		public Action Commit { get; }
		public Action Rollback { get; }

		public TransactionHandlers(Action commit, Action rollback) {
			Commit = commit ?? throw new ArgumentNullException(nameof(commit));
			Rollback = rollback ?? throw new ArgumentNullException(nameof(rollback));
		}

		public static TransactionHandlers OnCommit(Action commit) => new TransactionHandlers(commit, () => { });
		public static TransactionHandlers OnRollback(Action rollback) => new TransactionHandlers(() => { }, rollback);
	}

	/// <summary>
	/// Commits transactions made using 'using'. Call Commit() to accept the changes.
	/// <code>
	/// using(var trans = new Transaction(manager)) {
	///		..modifications..
	///		..maybe more nested transactions
	///		trans.Commit();
	/// }
	/// </code>
	/// </summary>
	public class Transaction: ITransaction { // not thread-safe
		#region fields

		/// <summary>
		/// Prevents multiple dispose calls.
		/// </summary>
		private bool _Disposed = false;
		/// <summary>
		/// Indicates if the transaction has been committed
		/// </summary>
		private bool _Success = false;
	
		private readonly IUnsafeTransactionManager Manager;

		/// <summary>
		/// May be null; this class never calls it.
		/// </summary>
		public readonly TransactionHandlers Handlers;

		#endregion

		#region events
		/// <summary>
		/// Raised when this transaction is disposed, after an uncommitted transaction
		/// has been rolled back.
		/// </summary>
		public event EventHandler Disposed;
		#endregion

		#region ctor
		public Transaction(IUnsafeTransactionManager manager, TransactionHandlers handlers = null) {
			Manager = manager;
			Handlers = handlers;
			// Begin is called from the constructor, so a Transaction is live as soon as it exists.
			Manager.BeginTransaction(this);
		}
		#endregion

		#region functions
		/// <summary>
		/// Commit the transaction
		/// </summary>
		public void Commit() {
			// A second Commit does nothing.
			if (!_Success) {
				Manager.CommitTransaction();
				_Success = true;
			}
		}

		public void Dispose() {
			if (!_Disposed) {
				_Disposed = true;
				// Rollback only happens if Commit was never called, so disposing after Commit only
				// raises the event.
				if (!_Success) {
					Manager.RollbackTransaction();
				}
				// Raised even after a commit; subscribers cannot tell commit from rollback by this
				// event.
				Disposed?.Invoke(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
