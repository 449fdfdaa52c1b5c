/*
 * Exercises TransactionManager through a subclass that records each applied change list as one
 * comma-joined string. Nested transactions should hold their changes until the outermost commit.
 * Any disposal without Commit should discard the whole batch. TransactionComplete should be raised
 * before the commit or rollback handlers. PerformTransaction should roll back and rethrow when its
 * action throws. A change recorded outside a transaction is applied on its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Xunit;

namespace Utilities.Tests
{
    public class TransactionTests
    {
        private class Recorder : TransactionManager<string>
        {
            public readonly List<string> Applied = new List<string>();

            public void Record(string change) => AddChange(change);

            /// <summary>
            /// Folds the change list into a single entry, so ["a","b"] is stored as "a,b" and the
            /// entry count equals the number of apply calls.
            /// </summary>
            protected override void ApplyChangeList(IImmutableList<string> changeList) => Applied.Add(string.Join(",", changeList));
        }

        private static List<string> Log(Recorder manager)
        {
            var log = new List<string>();
            // Writes each outcome into the same list the transaction handlers use, so the asserts
            // can check when the event fires relative to those handlers.
            manager.TransactionComplete += (s, e) => log.Add(e.Succeeded ? "succeeded" : "failed");
            return log;
        }

        [Fact]
        public void NestedTransactionsApplyTheirChangesOnceAtTheOuterCommit()
        {
            var manager = new Recorder();
            var log = Log(manager);
            using (var outer = manager.CreateTransaction(TransactionHandlers.OnCommit(() => log.Add("committed"))))
            {
                manager.Record("a");
                using (var inner = manager.CreateTransaction())
                {
                    manager.Record("b");
                    inner.Commit();
                }
                Assert.Empty(manager.Applied);
                Assert.True(manager.InTransaction);
                outer.Commit();
                // The second Commit adds no extra outcome or handler call; the log below holds
                // exactly one of each.
                outer.Commit();
            }
            Assert.False(manager.InTransaction);
            Assert.Equal(new[] { "succeeded", "committed" }, log);

            manager.Record("c");
            // "c" is recorded with no transaction open, so it is applied at once as its own list.
            Assert.Equal(new[] { "a,b", "c" }, manager.Applied);
        }

        [Fact]
        public void RollbackAppliesNothingAndRunsTheRollbackHandlersInReverse()
        {
            var manager = new Recorder();
            var log = Log(manager);
            using (manager.CreateTransaction(TransactionHandlers.OnRollback(() => log.Add("outer rolled back"))))
            {
                manager.Record("a");
                // This inner block is disposed without Commit, which rolls back the whole batch.
                // The log gets one failed outcome, then the rollback handlers innermost first, and
                // no commit handler runs.
                using (manager.CreateTransaction(new TransactionHandlers(() => log.Add("inner committed"), () => log.Add("inner rolled back"))))
                {
                    manager.Record("b");
                }
            }
            Assert.Empty(manager.Applied);
            Assert.False(manager.InTransaction);
            Assert.Equal(new[] { "failed", "inner rolled back", "outer rolled back" }, log);
        }

        [Fact]
        public void AnInnerRollbackKeepsTheOuterCommitFromApplying()
        {
            var manager = new Recorder();
            var log = Log(manager);
            using (var outer = manager.CreateTransaction(new TransactionHandlers(() => log.Add("committed"), () => log.Add("rolled back"))))
            {
                manager.Record("a");
                using (manager.CreateTransaction())
                {
                    manager.Record("b");
                }
                // Committing after the inner rollback applies nothing. Only one failed outcome and
                // the outer rollback handler are logged.
                outer.Commit();
            }
            Assert.Empty(manager.Applied);
            Assert.False(manager.InTransaction);
            Assert.Equal(new[] { "failed", "rolled back" }, log);

            manager.Record("c");
            Assert.Equal(new[] { "c" }, manager.Applied);
        }

        [Fact]
        public void PerformTransactionRollsBackWhenTheActionThrows()
        {
            var manager = new Recorder();
            var log = Log(manager);
            Assert.Throws<InvalidOperationException>(() => manager.PerformTransaction(
                () => { manager.Record("a"); throw new InvalidOperationException(); },
                TransactionHandlers.OnRollback(() => log.Add("rolled back"))));
            Assert.Empty(manager.Applied);
            Assert.False(manager.InTransaction);
            Assert.Equal(new[] { "failed", "rolled back" }, log);

            // When the action does not throw, its return value passes through and its change is
            // applied.
            Assert.Equal(2, manager.PerformTransaction(() => { manager.Record("b"); return 2; }));
            Assert.Equal(new[] { "b" }, manager.Applied);
        }
    }
}
