/*
 * Checks that each Debugging assertion passes silently when its condition holds and throws its own
 * exception type when it fails.
 */
using System;
using Utilities.Diagnostics;
using Xunit;

namespace Utilities.Tests
{
    public class DebuggingTests
    {
        [Fact]
        public void EachAssertThrowsItsExceptionOnlyOnAFailingCheck()
        {
            Debugging.Assert(true, "message");
            Debugging.Assert(true);
            Debugging.Assert(true, () => new InvalidOperationException());
            // The range bounds are inclusive: 1 and 5 pass for 1..5, while 0 and 6 fail below.
            Debugging.AssertIsInRange(1, 1, 5);
            Debugging.AssertIsInRange(5, 1, 5);
            Debugging.AssertIsNotNull(new object());
            // AssertAreNotNull checks every argument, and a single null among them fails.
            Debugging.AssertAreNotNull(1, "a");

            // The failure message starts with the text given to Assert.
            Assert.StartsWith("message", Assert.Throws<AssertException>(() => Debugging.Assert(false, "message")).Message);
            Assert.Throws<AssertException>(() => Debugging.Assert(false));
            Assert.Throws<InvalidOperationException>(() => Debugging.Assert(false, () => new InvalidOperationException()));
            Assert.Throws<AssertIsInRangeException>(() => Debugging.AssertIsInRange(0, 1, 5));
            Assert.Throws<AssertIsInRangeException>(() => Debugging.AssertIsInRange(6, 1, 5));
            Assert.Throws<AssertIsNotNullException>(() => Debugging.AssertIsNotNull(null));
            Assert.Throws<AssertIsNotNullException>(() => Debugging.AssertAreNotNull(1, null));
        }
    }
}
