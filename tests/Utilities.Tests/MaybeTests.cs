/*
 * Checks the maybe helpers: conditions that keep or drop a value; Select, And and Or, which skip
 * delegates they do not need; query syntax over maybes; sequence helpers; dictionary lookup; and
 * Cast. The tests assert HasValue and Value on the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class MaybeTests
    {
        [Fact]
        public void WhenConditionsKeepOrDropTheValue()
        {
            Assert.Equal(3, 3.When(x => x > 2).Value);
            Assert.False(3.When(false).HasValue);
            // Both ends of the range count, so 1 and 5 are kept while 0 and 6 are dropped.
            Assert.True(5.WhenInRange(1, 5).HasValue);
            Assert.True(1.WhenInRange(1, 5).HasValue);
            Assert.False(6.WhenInRange(1, 5).HasValue);
            Assert.False(0.WhenInRange(1, 5).HasValue);
            Assert.False(((string)null).WhenNotNull().HasValue);
            Assert.Equal("a", "a".WhenNotNull().Value);
            // Whitespace alone counts as blank, and a value with text is kept with its spaces
            // untouched.
            Assert.False(Maybe.Just(" \t").IfNotBlank().HasValue);
            Assert.Equal(" x ", Maybe.Just(" x ").IfNotBlank().Value);
        }

        [Fact]
        public void SelectAndOrSkipTheirDelegatesWhenNotNeeded()
        {
            // Throws if it is called, so a passing test shows the delegate was skipped.
            Func<int, int> fail = _ => throw new InvalidOperationException();

            Assert.Equal(6, Maybe.Just(2).Select(x => x * 3).Value);
            Assert.False(Maybe.Nothing<int>().Select(fail).HasValue);
            Assert.Equal("2", Maybe.Just(2).And(x => Maybe.Just(x.ToString())).Value);
            // A value is present, so the fallback is never called.
            Assert.Equal(1, Maybe.Just(1).Or(() => throw new InvalidOperationException()).Value);
            Assert.Equal(2, Maybe.Nothing<int>().Or(Maybe.Just(2)).Value);
        }

        [Fact]
        public void QuerySyntaxJoinsAndFiltersMaybes()
        {
            // The two from clauses join the maybes and where filters them; 2 < 3 holds, so the sum
            // is 5.
            var sum = from a in Maybe.Just(2) from b in Maybe.Just(3) where a < b select a + b;
            var filtered = from a in Maybe.Just(2) where a > 2 select a;
            // A single Nothing makes the whole query Nothing.
            var missing = from a in Maybe.Just(2) from b in Maybe.Nothing<int>() select a + b;

            Assert.Equal(5, sum.Value);
            Assert.False(filtered.HasValue);
            Assert.False(missing.HasValue);
        }

        [Fact]
        public void PurgeDropsNothingSequenceFailsOnItAndIfFirstSkipsIt()
        {
            var mixed = new[] { Maybe.Nothing<int>(), Maybe.Just(1), Maybe.Just(3) };

            Assert.Equal(new[] { 1, 3 }, mixed.Purge());
            // Sequence gives Nothing when any element is Nothing; without the first element it
            // yields both values.
            Assert.False(mixed.Sequence().HasValue);
            Assert.Equal(new[] { 1, 3 }, mixed.Skip(1).Sequence().Value);
            // The first element is Nothing, yet IfFirst gives 1, so it takes the first element
            // that has a value.
            Assert.Equal(1, mixed.IfFirst().Value);
            Assert.False(new[] { Maybe.Nothing<int>() }.IfFirst().HasValue);
        }

        [Fact]
        public void TryGetValueReadsADictionaryAsAMaybe()
        {
            IReadOnlyDictionary<string, int> dictionary = new Dictionary<string, int> { ["a"] = 1 };

            Assert.Equal(1, dictionary.TryGetValue("a").Value);
            Assert.False(dictionary.TryGetValue("b").HasValue);
        }

        [Fact]
        public void CastOfAWrongTypeThrows()
        {
            Assert.Equal(5, Maybe.Just<object>(5).Cast<int>().Value);
            Assert.False(Maybe.Nothing<object>().Cast<int>().HasValue);
            // A held value of the wrong type throws instead of giving Nothing.
            Assert.Throws<InvalidCastException>(() => Maybe.Just<object>("x").Cast<int>());
        }
    }
}
