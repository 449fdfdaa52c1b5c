/*
 * A dictionary keyed by string names and enumerated as named pairs; TryGetValue returns an IMaybe.
 */
using System.Collections.Generic;

namespace Utilities
{
    public interface IStringDictionary<T> : IEnumerable<INamedPair<T>>
    {
        T this[string name] { get; set; }

        void Add(string name, T value);
        bool ContainsName(string name);
        bool Remove(string name);
        IMaybe<T> TryGetValue(string name);
    }
}
