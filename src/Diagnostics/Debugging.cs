/*
 * Assertion helpers that throw when a check fails. Every method marked Conditional("DEBUG") is
 * dropped, together with the evaluation of its arguments, from builds that don't define DEBUG.
 * AssertAreNotNull has no such attribute, so it runs in every build. Every exception thrown here
 * derives from AssertException, whose message has the current stack trace appended.
 */
using System;
using System.Diagnostics;

namespace Utilities.Diagnostics
{
    public static class Debugging
    {
        /// <summary>
        /// getException is invoked only when the condition fails, so a costly exception is built
        /// only on failure.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Assert(bool condition, Func<Exception> getException)
        {
            if (!condition)
            {
                throw getException();
            }
        }

        [Conditional("DEBUG")]
        public static void Assert(bool condition, string errorMessage)
        {
            if (!condition)
            {
                throw new AssertException(errorMessage);
            }
        }

        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new AssertException("Assertion failed.");
            }
        }

        /// <summary>
        /// Both bounds are inclusive: with min 1 and max 5, a number of 5 passes and 6 throws.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AssertIsInRange(int number, int min, int max)
        {
            if (number < min || number > max)
            {
                throw new AssertIsInRangeException(number, min, max);
            }
        }

        [Conditional("DEBUG")]
        public static void AssertIsNotNull(object obj)
        {
            if (obj == null)
            {
                throw new AssertIsNotNullException();
            }
        }

        /// <summary>
        /// Not conditional
        /// </summary>
        public static void AssertAreNotNull(params object[] objects)
        {
            // The loop stops at the first null it finds, so later arguments are not checked.
            for (int i = 0; i < objects.Length; i += 1)
            {
                if (objects[i] == null)
                {
                    throw new AssertIsNotNullException();
                }
            }
        }
    }

    public class AssertException : Exception
    {
        /// <summary>
        /// Environment.StackTrace is read when the exception is constructed, so the message shows
        /// the stack at the failing assertion, including the assertion's own frames.
        /// </summary>
        public AssertException(string message)
            : base(message + Environment.NewLine + Environment.StackTrace)
        {
        }
    }

    public class AssertIsInRangeException : AssertException
    {
        public AssertIsInRangeException(int number, int min, int max)
            : base(string.Format("Number ({0}) was required to be between {1} and {2}.", number, min, max))
        {
        }
    }

    public class AssertIsNotNullException : AssertException
    {
        public AssertIsNotNullException(string message)
            : base(message)
        {
        }

        public AssertIsNotNullException()
            : this("Expected a non null value.")
        {
        }
    }
}
