/*
 * Adapts a countable to the standard IReadOnlyList interface, so it can be handed to code that
 * expects that type. Every member forwards directly to the wrapped countable.
 */
using System.Collections;
using System.Collections.Generic;


namespace Utilities
{
    public class CountableReadOnlyList<T> : IReadOnlyList<T>
    {

        #region Class Members
        
        private readonly ICountable<T> Countable;
        
        #endregion
        
        #region Constructors
        public CountableReadOnlyList(ICountable<T> countable) {  this.Countable = countable; }
        #endregion
        
        
        public int Count => this.Countable.Count;
        
        public T this[int index] => this.Countable[index];
        
        
        public IEnumerator<T> GetEnumerator() => this.Countable.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.Countable.GetEnumerator();
        
    }
}
