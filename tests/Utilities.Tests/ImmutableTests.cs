/*
 * Covers immutable collection helpers: building, concatenating and mapping a collection; set and
 * dictionary edits that throw on a duplicate or missing item; and a two-way map that keeps each
 * left and each right value unique. The bijection tests also check that edits leave the original
 * value as it was.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class ImmutableTests
    {
        [Fact]
        public void CreateConcatAndSelectKeepCountAndOrder()
        {
            var collection = ImmutableCollection.Create(1, 2, 3)
                .Concat(ImmutableCollection.Create(4))
                .Select(n => n * 10);

            // Concat gives 3 + 1 items and Select keeps that count, with order following the
            // sources.
            Assert.Equal(4, collection.Count);
            Assert.Equal(new[] { 10, 20, 30, 40 }, collection);
        }

        [Fact]
        public void StrictSetAndDictionaryEditsThrowOnMissOrDuplicate()
        {
            IImmutableSet<int> set = ImmutableHashSet.Create(1, 2);
            Assert.Equal(new[] { 1, 2, 3 }, set.AddOrThrow(3).OrderBy(n => n));
            // RemoveOrThrow(1) on {1, 2} leaves {2}.
            Assert.Equal(new[] { 2 }, set.RemoveOrThrow(1));
            // Adding a present item, or removing an absent one, throws exactly ArgumentException,
            // as Assert.Throws requires the exact type.
            Assert.Throws<ArgumentException>(() => set.AddOrThrow(2));
            Assert.Throws<ArgumentException>(() => set.RemoveOrThrow(3));

            IImmutableDictionary<string, int> dictionary = ImmutableDictionary<string, int>.Empty.Add("a", 1);
            Assert.Empty(dictionary.RemoveOrThrow("a"));
            Assert.Throws<ArgumentException>(() => dictionary.AddOrThrow("a", 2));
            Assert.Throws<ArgumentException>(() => dictionary.RemoveOrThrow("b"));
        }

        [Fact]
        public void BijectionLooksUpBothWaysAndEditsByEitherSide()
        {
            var bijection = ImmutableBijection.Create<string, int>().Add("a", 1).Add("b", 2);

            Assert.Equal(1, bijection["a"]);
            Assert.Equal("b", bijection.GetLeft(2));
            Assert.Equal("b", bijection.Mirror()[2]);

            // SetRight moves "a" from 1 to 3, which frees right value 1 in both directions.
            var moved = bijection.SetRight("a", 3);
            Assert.Equal(3, moved["a"]);
            Assert.Equal("a", moved.GetLeft(3));
            Assert.False(moved.ContainsRight(1));

            var removed = moved.RemoveByRight(2);
            Assert.Equal(new[] { new KeyValuePair<string, int>("a", 3) }, removed);
            // After the removal, the mirrored map no longer has 2 as a key.
            Assert.False(removed.Mirror().LeftToRight.ContainsKey(2));
            // The original still holds both pairs, because each edit produced a new bijection.
            Assert.Equal(2, bijection.Count);
        }

        [Fact]
        public void BijectionRejectsAValueAlreadyOnEitherSide()
        {
            var bijection = ImmutableBijection.Create<string, int>().Add("a", 1).Add("b", 2);

            // Assert.Throws needs the exact type Exception; here the left key is already in use.
            Assert.Throws<Exception>(() => bijection.Add("a", 9));
            // Right value 1 already belongs to "a".
            Assert.Throws<Exception>(() => bijection.Add("c", 1));
            // Right value 2 is taken by "b", and the failed edit leaves "a" at 1.
            Assert.Throws<Exception>(() => bijection.SetRight("a", 2));
            Assert.Equal(1, bijection["a"]);
        }
    }
}
