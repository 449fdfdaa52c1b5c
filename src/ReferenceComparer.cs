/*
 * Compares by object identity, ignoring any Equals override, and hashes with
 * RuntimeHelpers.GetHashCode so that hashes agree with identity.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Utilities
{
	public class ReferenceComparer<T> : IEqualityComparer<T>
	{
		public static readonly ReferenceComparer<T> Instance = new ReferenceComparer<T>();

		private ReferenceComparer()
		{
		}

		public bool Equals(T x, T y) => object.ReferenceEquals(x, y);
		public int GetHashCode(T obj) => RuntimeHelpers.GetHashCode(obj);
	}
}
