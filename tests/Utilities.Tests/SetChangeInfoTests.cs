/*
 * Tests the SetChangeInfo factories for add, remove and replace, including their null and
 * same-item checks, and the Reverse, Select and ApplyTo operations on the changes they build.
 * Describe turns a change into its Mode plus the text returned by the matching Read callback.
 */
using System;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class SetChangeInfoTests
    {
        /// <summary>
        /// Read calls exactly one of the three callbacks, picked by the kind of change: added item,
        /// removed item, or old and new item.
        /// </summary>
        private static string Describe(ISetChangeInfo<string> change) =>
            change.Mode + " " + change.Read(n => "+" + n, o => "-" + o, (o, n) => o + ">" + n);

        [Fact]
        public void FactoriesRecordEachKindAndRefuseNullOrTheSameItem()
        {
            Assert.Equal("ItemAdded +a", Describe(SetChangeInfo.Add("a")));
            Assert.Equal("ItemRemoved -a", Describe(SetChangeInfo.Remove("a")));
            Assert.Equal("ItemReplaced a>b", Describe(SetChangeInfo.Replace("a", "b")));
            // new string('a', 1) is a separate instance with equal text, so Replace accepts it.
            // Two uses of the literal "a" share one interned instance, so Replace("a", "a") is
            // refused. The check therefore compares references, not text.
            Assert.Equal("ItemReplaced a>a", Describe(SetChangeInfo.Replace("a", new string('a', 1))));

            Assert.Throws<ArgumentNullException>(() => SetChangeInfo.Add<string>(null));
            Assert.Throws<ArgumentNullException>(() => SetChangeInfo.Remove<string>(null));
            Assert.Throws<ArgumentNullException>(() => SetChangeInfo.Replace(null, "a"));
            Assert.Throws<ArgumentNullException>(() => SetChangeInfo.Replace("a", null));
            Assert.Throws<ArgumentException>(() => SetChangeInfo.Replace("a", "a"));
        }

        [Fact]
        public void ReverseUndoesEachKindOfChange()
        {
            Assert.Equal("ItemRemoved -a", Describe(SetChangeInfo.Add("a").Reverse()));
            Assert.Equal("ItemAdded +a", Describe(SetChangeInfo.Remove("a").Reverse()));
            Assert.Equal("ItemReplaced b>a", Describe(SetChangeInfo.Replace("a", "b").Reverse()));
        }

        [Fact]
        public void SelectMapsTheItemsOfEachKind()
        {
            Func<string, string> upper = s => s.ToUpperInvariant();
            Assert.Equal("ItemAdded +A", Describe(SetChangeInfo.Add("a").Select(upper)));
            Assert.Equal("ItemRemoved -A", Describe(SetChangeInfo.Remove("a").Select(upper)));
            Assert.Equal("ItemReplaced A>B", Describe(SetChangeInfo.Replace("a", "b").Select(upper)));
        }

        [Fact]
        public void ApplyToMakesTheChangeOnASet()
        {
            // Trace: {a} plus b is {a, b}, minus a is {b}, and replacing b with c gives {c}.
            var set = new ObservableSet<string>(new[] { "a" });
            SetChangeInfo.Add("b").ApplyTo(set);
            SetChangeInfo.Remove("a").ApplyTo(set);
            SetChangeInfo.Replace("b", "c").ApplyTo(set);
            Assert.Equal(new[] { "c" }, set.ToArray());
        }
    }
}
