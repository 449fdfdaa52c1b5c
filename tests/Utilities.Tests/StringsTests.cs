/*
 * Checks the string helpers with xUnit facts: per-line indentation, repetition, joining with a
 * separator, and Levenshtein edit distance, where a null argument counts as an empty string.
 */
using System;
using Xunit;

namespace Utilities.Tests
{
    public class StringsTests
    {
        [Fact]
        public void IndentPrefixesEveryLine()
        {
            string nl = Environment.NewLine;
            Assert.Equal("  a" + nl + "  b", ("a" + nl + "b").Indent());
            // A trailing newline still gives a prefixed, empty last line, so "a" plus a newline
            // becomes "> a", a newline, then "> ".
            Assert.Equal("> a" + nl + "> ", ("a" + nl).Indent("> "));
        }

        [Fact]
        public void RepeatConcatenatesTheValueCountTimes()
        {
            Assert.Equal("ababab", "ab".Repeat(3));
            Assert.Equal("ab", "ab".Repeat(1));
            Assert.Equal("", "ab".Repeat(0));
        }

        [Fact]
        public void LevenshteinDistanceCountsSingleCharacterEdits()
        {
            // kitten to sitting takes two substitutions (k to s, e to i) and one inserted g,
            // giving 3.
            Assert.Equal(3, Strings.LevenshteinDistance("kitten", "sitting"));
            Assert.Equal(2, Strings.LevenshteinDistance("flaw", "lawn"));
            Assert.Equal(0, Strings.LevenshteinDistance("same", "same"));
        }

        [Fact]
        public void LevenshteinDistanceCountsNullAsEmpty()
        {
            Assert.Equal(3, Strings.LevenshteinDistance(null, "abc"));
            Assert.Equal(2, Strings.LevenshteinDistance("ab", ""));
            Assert.Equal(0, Strings.LevenshteinDistance(null, ""));
        }

        [Fact]
        public void JoinPlacesTheSeparatorBetweenItems()
        {
            Assert.Equal("a, b, c", new[] { "a", "b", "c" }.Join(", "));
        }
    }
}
