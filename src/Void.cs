/*
 * Gives actions a return value. Void is a single-instance class whose constructor is private.
 * MakeVoidFunc wraps actions with zero to three parameters into functions that run the action and
 * then return Void.Instance. This lets action code go where a Func is required.
 */
using System;

namespace Utilities
{
    public class Void
    {

        private Void() { }

        /// <summary>
        /// The only instance; the private constructor prevents any other from being created.
        /// </summary>
        public static readonly Void Instance = new Void();
    }

    public static class VoidExtensions
    {
        public static Func<T1, T2, T3, Void> MakeVoidFunc<T1, T2, T3>
        (this Action<T1, T2, T3> action)
        {
            return (t1, t2, t3) =>
            {
                action(t1, t2, t3);
                return Void.Instance;
            };
        }
        public static Func<T1, T2, Void> MakeVoidFunc<T1, T2>
        (this Action<T1, T2> action)
        {
            return (t1, t2) =>
            {
                action(t1, t2);
                return Void.Instance;
            };
        }
        public static Func<T, Void> MakeVoidFunc<T>
        (this Action<T> action)
        {
            return t =>
            {
                action(t);
                return Void.Instance;
            };
        }
        public static Func<Void> MakeVoidFunc
        (this Action action) =>
            () =>
            {
                action();
                return Void.Instance;
            };
    }
}
