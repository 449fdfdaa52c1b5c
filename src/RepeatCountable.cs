/*
 * A countable that holds one value and a count and stores nothing per item; indexing and
 * enumeration both hand back that same value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class RepeatCountable<T>
        : ICountable<T>
    {
        private readonly T Value;
        private readonly Int32 _Count;

        public T this[Int32 index]
        {
            get
            {
                // Any index returns the value, including negative indexes or ones past Count; no
                // range check is made.
                return this.Value;
            }
        }

        public Int32 Count
        {
            get
            {
                return this._Count;
            }
        }

        public RepeatCountable(T value, Int32 count)
        {
            this.Value = value;
            this._Count = count;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerable.Repeat throws ArgumentOutOfRangeException for a negative count, and the
            // constructor does not reject one.
            return Enumerable.Repeat(this.Value, this._Count).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
