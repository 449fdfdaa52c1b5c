/*
 * Represents the consecutive integers start through start + count - 1 without storing them; item i
 * is computed as start + i.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace Utilities
{
	[DebuggerTypeProxy(typeof(CountableDebugView<>))]
	[DebuggerDisplay("Count = {Count}")]
	public class RangeCountable : ICountable<int>
    {
        private readonly int _Start;
        private readonly int _Count;
        
        public int this[int index] => GetItem(index);
        public int Count => this._Count;
        
        public RangeCountable(int start, int count)
		{
            this._Start = start;
            this._Count = count;
        }

        private int GetItem(int index)
        {
            // For example, with start 5 and count 3, index 2 gives 7, while index 3 or -1 throws.
            if ((index < 0) || (index >= this.Count)) 
                throw new IndexOutOfRangeException();
            return this._Start + index;
        }
        
        /// <summary>
        /// Enumerable.Range throws ArgumentOutOfRangeException when count is negative or start +
        /// count - 1 exceeds int.MaxValue. The constructor checks neither, so such values fail only
        /// here.
        /// </summary>
        public IEnumerator<int> GetEnumerator() => Enumerable.Range(this._Start, this._Count).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
