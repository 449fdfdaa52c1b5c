/*
 * Covers a string-keyed dictionary that answers lookups with a maybe, a two-level dictionary
 * indexed by a pair of keys, and zipping names with values into pairs.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class NamedPairTests
    {
        [Fact]
        public void TryGetValueGivesAMaybe()
        {
            var dictionary = new StringDictionary<int>();
            dictionary.Add("a", 1);

            var found = dictionary.TryGetValue("a");
            Assert.True(found.HasValue);
            Assert.Equal(1, found.Value);
            Assert.False(dictionary.TryGetValue("b").HasValue);
        }

        [Fact]
        public void NestedDictionaryIndexesTwoLevels()
        {
            var nested = new NestedDictionary<int>();
            nested["x", "y"] = 1;
            nested["x", "z"] = 2;
            // Setting an existing pair of keys overwrites it, so "x","y" now holds 3.
            nested["x", "y"] = 3;

            Assert.Equal(3, nested["x", "y"]);
            Assert.Equal(2, nested["x"]["z"]);
            // A missing outer key or a missing inner key throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => nested["q", "y"]);
            Assert.Throws<KeyNotFoundException>(() => nested["x", "q"]);
        }

        [Fact]
        public void ZipToPairsStopsAtTheShorterSequence()
        {
            // Three names and two values give two pairs.
            var pairs = new[] { "a", "b", "c" }.ZipToPairs(new[] { 1, 2 }).ToList();

            Assert.Equal(new[] { "a", "b" }, pairs.Select(p => p.Name));
            Assert.Equal(new[] { 1, 2 }, pairs.Values());
        }
    }
}
