/*
 * Checks the error monad helpers. Try turns a thrown exception into a stored error. Select and
 * Bind skip their delegates once an error is held. Sequence collects values but stops reading at
 * the first error, and Value and ResultOrThrow rethrow the same exception instance. The last test
 * reads a maybe-of-error through a three-way Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class ErrorMonadTests
    {
        /// <summary>
        /// One shared instance, so Assert.Same can prove that the object thrown is the same one
        /// stored and rethrown.
        /// </summary>
        private static readonly Exception Failure = new InvalidOperationException("failed");

        [Fact]
        public void TryOfAThrowingFuncBecomesAnError()
        {
            var failed = ErrorMonad.Try<int>(() => throw Failure);

            Assert.False(failed.HasValue);
            Assert.Same(Failure, failed.Error);
            Assert.Equal(4, ErrorMonad.Try(() => 4).Value);
            // A block lambda that only throws must still resolve to a Try overload, and the stored
            // error is again the same instance.
            Assert.Same(Failure, ErrorMonad.Try(() => { throw Failure; }).Error);
        }

        [Fact]
        public void SelectAndBindPassAnErrorOnWithoutCallingTheirFunctions()
        {
            // Throws if it is ever called, so a passing test shows that Bind and Select never
            // invoked it on an error.
            Func<int, IErrorMonad<string>> fail = _ => throw new Exception();

            // Trace: Unit(2) holds 2, Select adds one to give 3, and Bind wraps "3".
            Assert.Equal("3", ErrorMonad.Unit(2).Select(v => v + 1).Bind(v => ErrorMonad.Unit(v.ToString())).Value);
            Assert.Same(Failure, ErrorMonad.Error<int>(Failure).Bind(fail).Error);
            Assert.Same(Failure, ErrorMonad.Error<int>(Failure).Select(v => fail(v)).Error);
        }

        [Fact]
        public void SequenceStopsAtTheFirstError()
        {
            IEnumerable<IErrorMonad<int>> Monads()
            {
                yield return ErrorMonad.Unit(1);
                yield return ErrorMonad.Error<int>(Failure);
                // Reached only if Sequence pulls a third item, so the test fails unless
                // enumeration stops at the error.
                throw new Exception("read past the first error");
            }

            Assert.Same(Failure, Monads().Sequence().Error);
            Assert.Equal(new[] { 1, 2 }, new[] { ErrorMonad.Unit(1), ErrorMonad.Unit(2) }.Sequence().Value);
        }

        [Fact]
        public void ResultOrThrowRethrowsTheStoredException()
        {
            Assert.Equal(5, ErrorMonad.Unit(5).ResultOrThrow());
            Assert.Same(Failure, Assert.Throws<InvalidOperationException>(() => ErrorMonad.Error<int>(Failure).ResultOrThrow()));
            // Reading Value of an error throws the stored exception itself, not a wrapper.
            Assert.Same(Failure, Assert.Throws<InvalidOperationException>(() => ErrorMonad.Error<int>(Failure).Value));
        }

        [Fact]
        public void MaybeErrorReadPicksValueErrorOrEmpty()
        {
            string Read(IMaybe<IErrorMonad<int>> maybeError)
                => maybeError.Read(v => "value " + v, e => e.Message, () => "empty");

            Assert.Equal("value 1", Read(MaybeError.Value(1)));
            Assert.Equal("failed", Read(MaybeError.Error<int>(Failure)));
            Assert.Equal("empty", Read(MaybeError.Empty<int>()));
        }
    }
}
