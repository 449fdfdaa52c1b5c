/*
 * Reads a source countable back to front without copying it, by mapping each index onto the
 * mirrored source index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class ReversedCountable<T>
        : SubCountable<T, T>
    {
        public ReversedCountable(ICountable<T> source)
            : base(source)
        {
        }

        protected override T GetItem(int index)
        {
            // Index i maps to Count - 1 - i: with Count 5, index 0 reads source index 4 and index
            // 4 reads source index 0.
            return Source[(Source.Count - 1) - index];
        }

        protected override Int32 GetCount()
        {
            return Source.Count;
        }

        protected override IEnumerator<T> Enumerate()
        {
            // Count is read once when the loop starts, and items are fetched through the source
            // indexer from the last index down to 0.
            for (Int32 i = (Source.Count - 1); i >= 0; i--)
            {
                yield return Source[i];
            }
        }
    }
}
