/*
 * Pairs two countables position by position and combines each pair with a function that also
 * receives the index. The length is the shorter of the two counts, so items beyond it on the
 * longer side are never reached. The function runs again on every access.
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
    public class CountableZip<TLeft, TRight, TResult> : ICountable<TResult>
    {
        private readonly ICountable<TLeft> _Left;
        private readonly ICountable<TRight> _Right;
        /// <summary>
        /// The count is computed on first use and then kept. Later changes to either source's count
        /// do not alter it.
        /// </summary>
        private readonly Lazy<int> _Count;
        private readonly Func<TLeft, TRight, int, TResult> _Func;
        
        public CountableZip(ICountable<TLeft> left, ICountable<TRight> right, Func<TLeft, TRight, int, TResult> func)
        {
            this._Left = left;
            this._Right = right;
            this._Func = func;

            // Ensure that we don't get Count until first needed.
            this._Count = new Lazy<int>(() => Math.Min(this._Left.Count, this._Right.Count));
        }
        
        /// <summary>
        /// There is no range check here. The sources' indexers decide what happens outside
        /// 0..Count-1.
        /// </summary>
        public TResult this[int index] => this._Func(this._Left[index], this._Right[index], index);
        public int Count => this._Count.Value;

        /// <summary>
        /// Each yield goes through the indexer, so enumeration needs both sources to support
        /// indexed reads.
        /// </summary>
        public IEnumerator<TResult> GetEnumerator()
        {
            for (int i = 0; i < this.Count; i++)
                yield return this[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
