/*
 * Gives the debugger a flat array view of a countable, as named by the DebuggerTypeProxy
 * attributes on the countable classes.
 */
using System;
using System.Diagnostics;
using System.Linq;


namespace Utilities
{
    public class CountableDebugView<T>
    {
        private ICountable<T> collection;

        public CountableDebugView(ICountable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            this.collection = collection;
        }

        /// <summary>
        /// RootHidden shows the array elements directly under the inspected object. ToArray
        /// enumerates the whole collection each time the debugger reads this property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items => this.collection.ToArray();
    }
}
