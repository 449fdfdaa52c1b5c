using System;

namespace Utilities
{
	public static class EnumExtensions
	{
		/// <summary>
		/// Determines whether the bit fields in <paramref name="flag"/> are set in 
		/// the specified <see cref="Enum"/> instance.
		/// </summary>
		/// <param name="source">Enum to be searched for <paramref name="flag"/> bits</param>
		/// <param name="flag">Enum to search for</param>
		/// <returns>True if <paramref name="source"/> has any <paramref name="flag"/> bits; otherwise, false</returns>
		public static bool HasAnyFlag(this Enum source, Enum flag)
			=> (Convert.ToInt64(flag) & Convert.ToInt64(source)) != 0;

		/// <summary>
		/// Determines whether all the bit fields in <paramref name="flag"/> are set in 
		/// the specified <see cref="Enum"/> instance.
		/// </summary>
		/// <param name="keys">Enum to be searched for <paramref name="flag"/> bits</param>
		/// <param name="flag">Enum to search for</param>
		/// <returns>True if the bit fields are set; otherwise, false</returns>
		public static bool HasFlagUnsafe(this Enum keys, Enum flag)
		{
			// Convert.ToInt64 widens any underlying integral type, so both values are compared as
			// 64-bit bit patterns. A ulong value above long.MaxValue overflows here.
			long keyBits = Convert.ToInt64(keys);
			long flagBits = Convert.ToInt64(flag);
			// A zero flag makes this true for any keys value.
			return (keyBits & flagBits) == flagBits;
		}
	}
}
