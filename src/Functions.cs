/*
 * Small named functions meant to be passed as delegates: identity, default values, null tests and
 * constant predicates.
 */
namespace Utilities
{
    public static class Functions
    {
        public static T Identity<T>(T value)
        {
            return value;
        }

        public static T0 Default<T0>()
        {
            return default(T0);
        }

        public static T0 Default<T1, T0>(T1 value1)
        {
            return default(T0);
        }

        /// <summary>
        /// Casting to object makes this a reference comparison, so no user-defined == on T is used.
        /// </summary>
        public static bool IsNull<T>(T entity) where T : class
        {
            return (object)entity == null;
        }

        public static bool IsNonNull<T>(T entity) where T : class
        {
            return (object)entity != null;
        }

        public static bool True<T>(T entity)
        {
            return true;
        }

        public static bool False<T>(T entity)
        {
            return false;
        }
    }
}
