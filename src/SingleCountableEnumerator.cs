/*
 * An enumerator over a single value. Its position starts at -1, the first MoveNext moves it to 0
 * and returns true, and every later call moves past 0 and returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace Utilities
{
    [DebuggerTypeProxy(typeof(CountableDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    public class SingleCountableEnumerator<T> : IEnumerator<T>
    {
        private readonly T _Value;
        
        object IEnumerator.Current => GetCurrent();
        public T Current => GetCurrent();
        
        /// <summary>
        /// A position of -1 means before the value and 0 is the only place where Current is valid.
        /// Anything above 0 means finished, until Reset restores -1.
        /// </summary>
        private int _Position = -1;


        public SingleCountableEnumerator(T value)
        {
            this._Value = value;
        }
        
        /// <summary>
        /// Current throws InvalidOperationException both before the first MoveNext and after
        /// enumeration has ended.
        /// </summary>
        private T GetCurrent()
        {
            if (this._Position != 0)
                throw new InvalidOperationException();
            
            return this._Value;
        }
        
        /// <summary>
        /// Only equality with 0 counts as success, so repeated calls after the end keep returning
        /// false.
        /// </summary>
        public bool MoveNext()
        {
            this._Position++;
            return this._Position == 0;
        }
        
        public void Reset()
        {
            this._Position = -1;
        }

        public void Dispose()
        {
            
        }
    }
}
