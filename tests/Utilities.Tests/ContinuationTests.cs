/*
 * Tests continuation steps whose results reach Run as IErrorMonad values or through separate value
 * and error callbacks. The checks cover chaining with TrySelect and Bind and thrown exceptions
 * arriving as errors. They also cover folding a list of steps with TryAggregate, including a step
 * that completes later, and Sequence collecting all values or the first error.
 */
using System;
using Xunit;

namespace Utilities.Tests
{
    public class ContinuationTests
    {
        [Fact]
        public void UnitTrySelectAndBindRunToAValue()
        {
            IErrorMonad<int> result = null;

            // 2 becomes 3 through TrySelect and 30 through Bind, and the result reaches Run
            // synchronously.
            Continuation.Unit(2)
                .TrySelect(n => n + 1)
                .Bind(n => Continuation.Unit(n * 10))
                .Run(m => result = m);

            Assert.True(result.HasValue);
            Assert.Equal(30, result.Value);
        }

        [Fact]
        public void AThrowingStepArrivesAsAnError()
        {
            var boom = new InvalidOperationException("boom");
            var laterStepRan = false;
            Exception error = null;

            Continuation.Unit(1)
                .TrySelect<int, int>(n => throw boom)
                .Bind(n => { laterStepRan = true; return Continuation.Unit(n); })
                .Run(n => { }, e => error = e);

            Assert.Same(boom, error);
            // Once TrySelect throws, the Bind step after it never runs, and Run gets the very
            // exception thrown.
            Assert.False(laterStepRan);

            // A throwing value handler is not handed the error as well.
            error = null;
            // An exception thrown by Run's value handler propagates out of Run instead of reaching
            // the error handler.
            Assert.Same(boom, Assert.Throws<InvalidOperationException>(
                () => Continuation.Try(() => 1).Run(n => throw boom, e => error = e)));
            Assert.Null(error);
        }

        [Fact]
        public void TryAggregateFoldsSynchronousAndLaterSteps()
        {
            Action<IErrorMonad<int>> pending = null;
            // The middle step keeps its callback instead of calling it, so the fold pauses until
            // pending is invoked.
            var steps = LinkedList.Units<Action<Action<IErrorMonad<int>>>>(
                Continuation.Unit(1),
                callback => pending = callback,
                Continuation.Unit(3));
            IErrorMonad<int> result = null;

            steps.TryAggregate(0, (sum, n) => sum + n).Run(m => result = m);
            // No result yet, because the second step has not called back.
            Assert.Null(result);

            // Completing the paused step with 2 resumes the fold: 0+1+2+3 gives 6.
            pending(ErrorMonad.Unit(2));
            Assert.True(result.HasValue);
            Assert.Equal(6, result.Value);
        }

        [Fact]
        public void TryAggregateReportsOnlyTheFirstError()
        {
            var failure = new Exception("step failed");
            var laterStepRan = false;
            var steps = LinkedList.Units<Action<Action<IErrorMonad<int>>>>(
                Continuation.Unit(1),
                Continuation.Error<int>(failure),
                callback => { laterStepRan = true; callback(ErrorMonad.Unit(3)); });
            var reports = 0;
            Exception error = null;

            // The second step's error ends the fold: the third step never runs and exactly one
            // report, the error, is made.
            steps.TryAggregate(0, (sum, n) => sum + n).Run(n => reports++, e => { reports++; error = e; });

            Assert.Equal(1, reports);
            Assert.Same(failure, error);
            Assert.False(laterStepRan);

            var thrown = new InvalidOperationException();
            // An exception thrown by the fold function itself also arrives as the error.
            LinkedList.Units(Continuation.Unit(1))
                .TryAggregate<int, int>(0, (sum, n) => throw thrown)
                .Run(n => { }, e => error = e);
            Assert.Same(thrown, error);
        }

        [Fact]
        public void SequenceCollectsValuesInSourceOrder()
        {
            IErrorMonad<ILinkedList<int>> result = null;

            // Values come out as a linked list in array order; a single failing step makes the
            // whole result that error.
            new[] { Continuation.Unit(1), Continuation.Unit(2), Continuation.Unit(3) }
                .Sequence()
                .Run(m => result = m);

            Assert.Equal(new[] { 1, 2, 3 }, result.Value);

            var failure = new Exception("failed");
            new[] { Continuation.Unit(1), Continuation.Error<int>(failure) }
                .Sequence()
                .Run(m => result = m);

            Assert.Same(failure, result.Error);
        }
    }
}
