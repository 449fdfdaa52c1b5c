/*
 * Random alphanumeric strings and a maximum over any number of integers.
 */
using System;
using System.Linq;

namespace Utilities
{
    public static class MathUtils
    {
        private static Random Randomizer = new Random();

        /// <summary>
        /// Repeats the 62-character alphabet length times and picks one random character from each
        /// copy; length 0 gives an empty string.
        /// </summary>
        public static string RandomString(int length) => new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", length)
                                                                     .Select(s => s[Randomizer.Next(s.Length)]).ToArray());

        public static int Max(params int[] numbers)
        {
            // Starting from int.MinValue means an empty argument list returns int.MinValue.
            int max = int.MinValue;
            foreach (var number in numbers)
            {
                max = Math.Max(max, number);
            }
            return max;
        }
    }
}
