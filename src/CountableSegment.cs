/*
 * Exposes a window of count items starting at offset within a source countable. Segment index i
 * maps to source index offset + i, and nothing is copied.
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
    public class CountableSegment<T> : SubCountable<T, T>
    {
        private readonly int _Offset;
        private readonly int _Count;
        
        public CountableSegment(ICountable<T> source, int offset, int count) : base(source)
        {
            // Bounds are checked once, against the source's count at construction. For example,
            // with a source of 10 and offset 7, count may be up to 3, while a count of 4 gives 7 +
            // 4 = 11 and throws.
            if (offset < 0)
                throw new Exception("offset cannot be less than zero.");
            
            if (offset + count > source.Count)
                throw new Exception("Segment must be between the range of the countable.");
            
            this._Offset = offset;
            this._Count = count;
        }
        
        /// <summary>
        /// Index is only shifted by the offset here. Range handling is left to the source's
        /// indexer.
        /// </summary>
        protected override T GetItem(int index) => this.Source[this._Offset + index];
        protected override int GetCount() => this._Count;

        /// <summary>
        /// Reads source positions offset through offset + count - 1 by index.
        /// </summary>
        protected override IEnumerator<T> Enumerate()
        {
            int last = this._Offset + this._Count;
            for (int i = this._Offset; i < last; i++)
             yield return this.Source[i];
        }
    }
}
