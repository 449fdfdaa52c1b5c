/*
 * Maybe built on UnitUnion: the flag marks a value; otherwise the Void side is set.
 */
using System;

namespace Utilities
{
    internal class MaybeValue<T> : UnitUnion<T,Void>, IMaybe<T>
    {
		internal static readonly IMaybe<T> Nothing = new MaybeValue<T>();

		internal MaybeValue()
			: base(false, default(T), Void.Instance)
		{

		}

		internal MaybeValue(T value)
			: base(true, value, null)
		{

		}
	}
}
