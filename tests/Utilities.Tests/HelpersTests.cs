/*
 * Covers the small functional helpers: stock predicates and delegates, turning actions into
 * Void-returning functions, a mapped dictionary view, GetOrSet, list Move, identity comparison,
 * enum flag checks and MathUtils. Each test builds its input inline and asserts on the returned
 * value or the changed collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class HelpersTests
    {
        /// <summary>
        /// The bit values 1, 2 and 4 let combinations such as Read | Write = 3 be tested against
        /// single or mixed flags.
        /// </summary>
        [Flags]
        public enum Access { None = 0, Read = 1, Write = 2, Run = 4 }

        [Fact]
        public void FunctionsAndActionsStandInForDelegates()
        {
            string[] items = { "a", null, "b" };
            Assert.Equal(new[] { "a", "b" }, items.Where(Functions.IsNonNull));
            Assert.Equal(new string[] { null }, items.Where(Functions.IsNull));
            Assert.Equal(items, items.Where(Functions.True).Select(Functions.Identity));
            // Functions.False matches nothing, so no item is found.
            Assert.DoesNotContain(items, Functions.False);
            // Default ignores its argument, so three items give three nulls.
            Assert.Equal(new string[3], items.Select(Functions.Default<string, string>));
            Assert.Equal(0, Functions.Default<int>());
            Actions.Empty()();
            // The empty actions accept their arguments and do nothing; calling them must simply
            // not throw.
            Actions.Empty<int>()(1);
            Actions.Empty<int, int>()(1, 2);
            Actions.Empty<int, int, int>()(1, 2, 3);
        }

        [Fact]
        public void MakeVoidFuncRunsTheActionAndReturnsTheVoidInstance()
        {
            var calls = new List<string>();
            // Each wrapped action runs once, in order, and every wrapper returns the shared
            // Void.Instance, as the calls list confirms.
            Assert.Same(Void.Instance, new Action(() => calls.Add("-")).MakeVoidFunc()());
            Assert.Same(Void.Instance, new Action<int>(a => calls.Add($"{a}")).MakeVoidFunc()(1));
            Assert.Same(Void.Instance, new Action<int, int>((a, b) => calls.Add($"{a}{b}")).MakeVoidFunc()(1, 2));
            Assert.Same(Void.Instance, new Action<int, int, int>((a, b, c) => calls.Add($"{a}{b}{c}")).MakeVoidFunc()(1, 2, 3));
            Assert.Equal(new[] { "-", "1", "12", "123" }, calls);
        }

        [Fact]
        public void MapIsALiveViewOfTheSourceDictionary()
        {
            var source = new Dictionary<string, int> { ["a"] = 1 };
            var view = source.Map(x => x * 10);
            // This key is added after Map was called, yet the view shows it with the mapping
            // applied (2 becomes 20), so the view reflects later changes to the source.
            source["b"] = 2;

            Assert.Equal(20, view["b"]);
            Assert.Equal(2, view.Count);
            Assert.True(view.ContainsKey("a"));
            Assert.True(view.TryGetValue("a", out int a));
            Assert.Equal(10, a);
            Assert.False(view.TryGetValue("z", out _));
            Assert.Equal(new[] { "a", "b" }, view.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 10, 20 }, view.Values.OrderBy(v => v));
            Assert.Equal(new Dictionary<string, int> { ["a"] = 10, ["b"] = 20 }, view.ToDictionary());
        }

        [Fact]
        public void GetOrSetCreatesOnlyForAnAbsentKey()
        {
            // A key stored with a null value counts as present.
            var dictionary = new Dictionary<string, string> { ["null"] = null };
            Assert.Equal("v", dictionary.GetOrSet("k", () => "v"));
            Assert.Equal("v", dictionary.GetOrSet("k", () => "w"));
            // The stored null is returned, and the factory is not used.
            Assert.Null(dictionary.GetOrSet("null", () => "w"));
            // A throwing factory passes its exception out and leaves no key behind, as the key
            // check below confirms.
            Assert.Throws<InvalidOperationException>(() => dictionary.GetOrSet("x", () => throw new InvalidOperationException()));
            Assert.Equal(new[] { "k", "null" }, dictionary.Keys.OrderBy(k => k));
        }

        [Fact]
        public void MoveTakesTheItemOutThenInsertsItAtTheNewIndex()
        {
            var list = new List<char>("abcd");
            // 'a' at index 0 is taken out, leaving "bcd", then inserted at index 2 of that shorter
            // list, giving "bcad".
            list.Move(0, 2);
            Assert.Equal("bcad", string.Concat(list));
        }

        [Fact]
        public void MoveOutOfRangePutsTheListBackAndThrows()
        {
            var list = new List<char>("abcd");
            // 'b' is removed first, then inserting at 9 fails; the list must be back to "abcd"
            // when the exception leaves.
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Move(1, 9));
            Assert.Equal("abcd", string.Concat(list));
        }

        [Fact]
        public void ReferenceComparerTellsEqualValuesApartByIdentity()
        {
            // Two distinct string objects with equal content, so only reference identity tells
            // them apart.
            string a = new string('x', 2), b = new string('x', 2);
            var comparer = ReferenceComparer<string>.Instance;
            Assert.True(comparer.Equals(a, a));
            Assert.False(comparer.Equals(a, b));
            // Adding a twice counts once and b counts separately, giving 2.
            Assert.Equal(2, new HashSet<string>(comparer) { a, b, a }.Count);
        }

        [Fact]
        public void EnumFlagChecksMatchAnyOrAllBits()
        {
            var readWrite = Access.Read | Access.Write;
            // Any shared bit is enough: Write is in both values.
            Assert.True(readWrite.HasAnyFlag(Access.Write | Access.Run));
            Assert.False(readWrite.HasAnyFlag(Access.Run));
            // Every bit of the argument must be set, so Write | Run fails because Run is missing.
            Assert.True(readWrite.HasFlagUnsafe(Access.Read | Access.Write));
            Assert.False(readWrite.HasFlagUnsafe(Access.Write | Access.Run));
            // None has no bits, so it is contained in any value.
            Assert.True(readWrite.HasFlagUnsafe(Access.None));
        }

        [Fact]
        public void MathUtilsGivesTheLargestNumberAndRandomAlphanumerics()
        {
            Assert.Equal(7, MathUtils.Max(3, 7, 5));
            // With no arguments, the result is int.MinValue.
            Assert.Equal(int.MinValue, MathUtils.Max());
            string random = MathUtils.RandomString(40);
            Assert.Equal(40, random.Length);
            Assert.All(random, c => Assert.True(char.IsAsciiLetterOrDigit(c)));
        }
    }
}
