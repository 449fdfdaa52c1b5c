/*
 * Checks the two-sided union type, which holds either a value or an error, and its operations
 * Leave, Bind, Select, Complement, Else and ElseThrow. Each operation acts on whichever side is
 * set. The error paths pass delegates that throw, so a test breaks if a mapper or fallback runs
 * for the wrong side.
 */
using System;
using Xunit;

namespace Utilities.Tests
{
    public class UnionTests
    {
        [Fact]
        public void LeaveRunsTheHandlerOfTheSideThatIsSet()
        {
            Assert.Equal(6, Union.Unit<int, string>(3).Leave(v => v * 2, e => -1));
            Assert.Equal(3, Union.Error<int, string>("bad").Leave(v => -1, e => e.Length));
            Assert.Equal("5", Union.Unit<string>(5).Leave(v => v.ToString(), e => e));
            Assert.Equal("bad", Union.Error("bad").Leave(v => "value", e => e));
        }

        [Fact]
        public void BindAndSelectMapAValueAndPassAnErrorOn()
        {
            Func<int, IUnion<int, string>> fail = _ => throw new InvalidOperationException();

            Assert.Equal(3, Union.Unit<int, string>(2).Bind(v => Union.Unit<int, string>(v + 1)).Value);
            Assert.Equal("bad", Union.Error<int, string>("bad").Bind(fail).Error);
            Assert.Equal("4", Union.Unit<int, string>(4).Select(v => v.ToString()).Value);
            Assert.Equal("bad", Union.Error<int, string>("bad").Select(fail).Error);
        }

        [Fact]
        public void ComplementSwapsValueAndError()
        {
            // Complement swaps the type arguments as well as the sides, turning IUnion<int,
            // string> into IUnion<string, int>.
            IUnion<string, int> fromValue = Union.Unit<int, string>(1).Complement();
            IUnion<string, int> fromError = Union.Error<int, string>("bad").Complement();

            Assert.False(fromValue.HasValue);
            Assert.Equal(1, fromValue.Error);
            Assert.True(fromError.HasValue);
            Assert.Equal("bad", fromError.Value);
        }

        [Fact]
        public void ElseAndElseThrowFallBackOnlyOnAnError()
        {
            Func<Exception> fail = () => throw new InvalidOperationException();
            var error = new ArgumentException();

            Assert.Equal(3, Union.Unit<int, string>(3).Else(0));
            Assert.Equal(0, Union.Error<int, string>("bad").Else(0));
            // This overload computes the fallback from the error, here "bad".Length = 3.
            Assert.Equal(3, Union.Error<int, string>("bad").Else(e => e.Length));
            Assert.Equal(3, Union.Unit<int, string>(3).ElseThrow(fail));
            // ElseThrow throws the very exception object the factory returns, not a wrapper around
            // it.
            Assert.Same(error, Assert.Throws<ArgumentException>(() => Union.Error<int, string>("bad").ElseThrow(() => error)));
        }
    }
}
