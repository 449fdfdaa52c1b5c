/*
 * Lazily projects each source item through a function that also receives the item's position.
 * Nothing is computed until an item is indexed or enumerated, and every access calls the function
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class CountableMap<TSource, TResult> : SubCountable<TSource, TResult>
    {
        private readonly Func<TSource, int, TResult> _Func;
        
        public CountableMap(ICountable<TSource> source, Func<TSource, int, TResult> func) : base(source)
        {
            this._Func = func;
        }
        
        /// <summary>
        /// The indexer and enumeration both pass the item's position, so func sees the same (item,
        /// index) pair either way.
        /// </summary>
        protected override TResult GetItem(int index) => this._Func(this.Source[index], index);
        protected override int GetCount() => this.Source.Count;

        /// <summary>
        /// Replaces the base index-by-index loop with a walk over the source's own enumerator,
        /// counting positions alongside.
        /// </summary>
        protected override IEnumerator<TResult> Enumerate()
        {
            int index = 0;
            foreach (var item in this.Source)
                yield return this._Func(item, index++);
        }
    }
}
