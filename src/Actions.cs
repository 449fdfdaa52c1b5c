/*
 * Supplies do-nothing delegates for zero to three arguments, so callers can pass or invoke an
 * Action without a null check when there is nothing to run.
 */
using System;

namespace Utilities
{
    public static class Actions
    {
        public static Action Empty()
        {
            return new Action(() => { });
        }

        public static Action<T1> Empty<T1>()
        {
            return new Action<T1>(t1 => { });
        }

        public static Action<T1, T2> Empty<T1, T2>()
        {
            return new Action<T1, T2>((t1, t2) => { });
        }

        public static Action<T1, T2, T3> Empty<T1, T2, T3>()
        {
            return new Action<T1, T2, T3>((t1, t2, t3) => { });
        }
    }
}
