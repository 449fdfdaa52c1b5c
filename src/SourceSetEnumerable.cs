/*
 * Lets an ISourceSet<T> be used as a plain IEnumerable<T>. Each GetEnumerator call produces a
 * fresh disposable set and enumerates it. Disposing the enumerator releases both the inner
 * enumerator and that set, so every foreach pass builds and tears down its own production.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

using static Utilities.ImmutableCollection;

namespace Utilities
{
    public class SourceSetEnumerator<T> : IEnumerator<T>
    {
        private readonly IDisposableSet<T> DisposableSet;
        private readonly IEnumerator<T> Enumerator;

        public T Current => Enumerator.Current;
        object IEnumerator.Current => Enumerator.Current;

        private bool _Disposed = false;

        public SourceSetEnumerator(ISourceSet<T> sourceSet)
        {
            DisposableSet = sourceSet.Produce();
            Enumerator = DisposableSet.GetEnumerator();
        }
        public bool MoveNext() => Enumerator.MoveNext();
        public void Reset() => Enumerator.Reset();
        /// <summary>
        /// The flag keeps a second Dispose from disposing the produced set twice; the enumerator is
        /// released before the set it walks.
        /// </summary>
        public void Dispose()
        {
            if (!_Disposed)
            {
                _Disposed = true;
                Enumerator.Dispose();
                DisposableSet.Dispose();
            }
        }
    }
    public class SourceSetEnumerable<T> : IEnumerable<T>
    {
        private readonly ISourceSet<T> SourceSet;
        public SourceSetEnumerable(ISourceSet<T> sourceSet)
        {
            SourceSet = sourceSet;
        }
        public IEnumerator<T> GetEnumerator() => new SourceSetEnumerator<T>(SourceSet);
        IEnumerator IEnumerable.GetEnumerator() => new SourceSetEnumerator<T>(SourceSet);
    }
}
