/*
 * Tests Property, the writable side: FromValue with change detection and setter callbacks, Select
 * and SelectMany that write back, one-way and two-way bindings, and FromProperty over objects that
 * report their own changes. Person raises INotifyPropertyChanged and Counter raises a per-member
 * CountChanged event. Both raise on every set without comparing values, so any filtering seen in
 * the assertions comes from Property itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Utilities.Diagnostics;
using Xunit;

namespace Utilities.Tests
{
    public class PropertyTests
    {
        /// <summary>
        /// Person names the changed member in PropertyChanged. Because of that, a change to Age can
        /// show that FromProperty only reacts to the name of the member it reads.
        /// </summary>
        private class Person : INotifyPropertyChanged
        {
            private string _Name;
            private int _Age;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name
            {
                get => _Name;
                set { _Name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
            }

            public int Age
            {
                get => _Age;
                set { _Age = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Age))); }
            }
        }

        /// <summary>
        /// Counter raises no INotifyPropertyChanged. Its only signal is an EventHandler named after
        /// the member plus "Changed", which FromProperty(object, name) is expected to hook.
        /// </summary>
        private class Counter
        {
            private int _Count;

            public event EventHandler CountChanged;

            public int Count
            {
                get => _Count;
                set { _Count = value; CountChanged?.Invoke(this, EventArgs.Empty); }
            }
        }

        [Fact]
        public void FromValueNotifiesOnlyRealChangesToLiveSubscriptions()
        {
            var property = Property.FromValue(1);
            var count = 0;
            var subscription = property.RawSubscribe(() => count++);

            // The second set to 2 equals the stored value and raises nothing, and the set to 3
            // comes after Dispose. Count ends at 1, yet Value still takes the 3.
            property.Value = 2;
            property.Value = 2;
            subscription.Dispose();
            property.Value = 3;

            Assert.Equal(1, count);
            Assert.Equal(3, property.Value);
        }

        [Fact]
        public void FromValueRunsBeforeAndAfterCallbacksAroundAChange()
        {
            var log = new List<string>();
            IProperty<int> property = null;
            // property is assigned before the callbacks run, so they can read it. "before 1 1"
            // shows the old value is still stored, and "after 2 2" shows it is already replaced.
            // Both run before subscribers hear "notify 2". The repeated set to 2 runs none of
            // them.
            property = Property.FromValue(1,
                old => log.Add($"before {old} {property.Value}"),
                now => log.Add($"after {now} {property.Value}"));
            property.RawSubscribe(() => log.Add($"notify {property.Value}"));

            property.Value = 2;
            property.Value = 2;

            Assert.Equal(new[] { "before 1 1", "after 2 2", "notify 2" }, log);
        }

        [Fact]
        public void FromValueWithSettingDataLetsTheCallbackDecide()
        {
            var currents = new List<int>();
            // The callback decides what each set does. Trace: for 5 it records 1 and calls
            // SetAndNotify (count 1). For 20 it records 5, clamps to 10 and notifies (count 2).
            // For -1 it records 10 and returns without setting, so the value stays 10 and no
            // notification goes out.
            var property = Property.FromValue(1, (SettingData<int> data) =>
            {
                currents.Add(data.CurrentValue);
                if (data.DesiredValue < 0) return;
                if (data.DesiredValue > 10)
                {
                    data.Set(10);
                    data.Notify();
                }
                else data.SetAndNotify();
            });
            var count = 0;
            property.RawSubscribe(() => count++);

            property.Value = 5;
            Assert.Equal(5, property.Value);
            property.Value = 20;
            Assert.Equal(10, property.Value);
            property.Value = -1;

            Assert.Equal(10, property.Value);
            Assert.Equal(2, count);
            Assert.Equal(new[] { 1, 5, 10 }, currents);
        }

        [Fact]
        public void SelectWithBackSelectorWritesBackToSource()
        {
            var source = Property.FromValue(2);
            // Writing 10 runs the back selector, 10 / 2 = 5, into source, and reading goes 5 * 2 =
            // 10 again. source = 7 then reads as 14. Each write changed source once, which gives 2
            // notifications.
            var doubled = source.Select(x => x * 2, x => x / 2);
            var count = 0;
            doubled.RawSubscribe(() => count++);

            doubled.Value = 10;
            Assert.Equal(5, source.Value);
            Assert.Equal(10, doubled.Value);
            source.Value = 7;

            Assert.Equal(14, doubled.Value);
            Assert.Equal(2, count);
        }

        [Fact]
        public void SelectManyReadsAndWritesTheCurrentlySelectedProperty()
        {
            var a = Property.FromValue("a");
            var b = Property.FromValue("b");
            var useA = Property.FromValue(true);
            // Trace of seen: subscribing gives "a", and writing "a2" goes into a. The switch to b
            // reports "b", and writing "b2" goes into b. After the switch, a = "a3" is neither
            // reported nor overwritten.
            var chosen = useA.SelectMany(x => x ? a : b);
            var seen = new List<string>();
            using var subscription = chosen.Subscribe(seen.Add);

            chosen.Value = "a2";
            useA.Value = false;
            chosen.Value = "b2";
            a.Value = "a3";

            Assert.Equal(("a3", "b2"), (a.Value, b.Value));
            Assert.Equal(new[] { "a", "a2", "b", "b2" }, seen);
        }

        [Fact]
        public void BindToCopiesSourceIntoTargetUntilDisposed()
        {
            var source = Property.FromValue(1);
            var target = Property.FromValue(0);

            // BindTo copies the source value into the target at once, before any change happens.
            var binding = source.BindTo(target);
            Assert.Equal(1, target.Value);
            source.Value = 2;
            Assert.Equal(2, target.Value);
            binding.Dispose();
            source.Value = 3;

            Assert.Equal(2, target.Value);
        }

        [Fact]
        public void TwoWayBindKeepsBothSidesEqualUntilDisposed()
        {
            var first = Property.FromValue(1);
            var second = Property.FromValue(0);

            // At the start, first's value is copied into second. After that a write to either side
            // reaches the other, until Dispose cuts both directions.
            var binding = first.TwoWayBind(second);
            Assert.Equal(1, second.Value);
            second.Value = 5;
            Assert.Equal(5, first.Value);
            first.Value = 7;
            Assert.Equal(7, second.Value);
            binding.Dispose();
            second.Value = 8;

            Assert.Equal(7, first.Value);
        }

        [Fact]
        public void FromPropertyReadsHearsAndWritesANotifyingObject()
        {
            var person = new Person { Name = "Ann" };
            // The expression names a member on a notifying object. The Age change raises
            // PropertyChanged under another name and is not counted. Writing name.Value sets
            // person.Name, whose own event then brings count to 2.
            var name = Property.FromProperty(() => person.Name);
            var count = 0;
            name.RawSubscribe(() => count++);

            Assert.Equal("Ann", name.Value);
            person.Age = 3;
            person.Name = "Bob";
            Assert.Equal("Bob", name.Value);
            Assert.Equal(1, count);
            name.Value = "Cid";

            Assert.Equal("Cid", person.Name);
            Assert.Equal(2, count);
        }

        [Fact]
        public void FromPropertyHearsTheMembersChangedEvent()
        {
            var counter = new Counter();
            // seen starts with default(int) 0, then gets 4 from the CountChanged event and 5 from
            // writing through the property.
            var count = Property.FromProperty<int>(counter, nameof(Counter.Count));
            var seen = new List<int>();
            using var subscription = count.Subscribe(seen.Add);

            counter.Count = 4;
            count.Value = 5;

            Assert.Equal(5, counter.Count);
            Assert.Equal(new[] { 0, 4, 5 }, seen);
        }

        [Fact]
        public void FromPropertyRejectsBadArguments()
        {
            var counter = new Counter();
            var text = "abc";

            // A computed expression and a member of a string are both refused. Assert.Throws
            // matches the exact type, so the error must be a plain Exception and not a subclass.
            Assert.Throws<Exception>(() => Property.FromProperty(() => counter.Count + 1));
            Assert.Throws<Exception>(() => Property.FromProperty(() => text.Length));
            Assert.Throws<AssertIsNotNullException>(() => Property.FromProperty<int>(null, "Count"));
        }
    }
}
