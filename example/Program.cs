using System;
using System.Linq;
using Utilities;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // A lazy view over a range: nothing is copied.
            var squares = Countable.Range(1, 5).SelectLazy(n => n * n).Reverse();
            Console.WriteLine("Squares, reversed: " + string.Join(", ", squares));

            // An optional value through a chain that stops at the first Nothing.
            var parsed = Maybe.Just(" 42 ")
                .IfNotBlank()
                .Select(text => int.Parse(text))
                .Where(number => number > 40);
            Console.WriteLine("Parsed: " + parsed.Read(n => n.ToString(), "nothing"));

            // A set mirrored, upper-cased and sorted, into a binding list that follows it.
            var names = new ObservableSet<string>(new[] { "carol", "alice" });
            using (var list = names.ToSourceSet().Select(name => name.ToUpperInvariant()).ProduceBindingList(true))
            {
                names.Add("bob");
                names.Replace("carol", "dave");
                Console.WriteLine("Binding list: " + string.Join(", ", list.Cast<string>()));
            }

            // Two properties kept equal in both directions.
            var celsius = Property.FromValue(20);
            var shown = Property.FromValue(0);
            using (celsius.TwoWayBind(shown))
            {
                shown.Value = 25;
                Console.WriteLine("Bound value: " + celsius.Value);
            }
        }
    }
}
