/*
 * Presents a source countable with the item at one index replaced by a given value, without
 * copying. Count comes from the source, the indexer checks for the replaced index, and enumeration
 * is delegated to the ReplacedAt extension; for example, source [a, b, c] with index 1 and value x
 * reads as [a, x, c].
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class ReplacedCountable<T>
        : ICountable<T>
    {
        private readonly ICountable<T> Source;
        private readonly Int32 Index;
        private readonly T Value;

        public T this[Int32 index]
        {
            get
            {
                return this.GetItem(index);
            }
        }

        public Int32 Count
        {
            get
            {
                return this.Source.Count;
            }
        }

        public ReplacedCountable(ICountable<T> source, Int32 index, T value)
        {
            // The index is checked once, against the source's Count at construction.
            if (index < 0 || index >= source.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            this.Source = source;
            this.Index = index;
            this.Value = value;
        }

        private T GetItem(Int32 index)
        {
            if (index == this.Index)
            {
                return this.Value;
            }
            else
            {
                // Every other index, including an out-of-range one, goes to the source's indexer.
                return this.Source[index];
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.Source.ReplacedAt(this.Index, this.Value).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
