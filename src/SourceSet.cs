/*
 * Factory and query operators for ISourceSet<T>. Apart from Subscribe, which produces at once,
 * calling these methods produces nothing: they wrap a producer delegate, and a set is built only
 * when a consumer produces or enumerates one. The query operators are all expressed through
 * SelectMany, which maps each source item to a source set. Select, Where and OfType pass
 * oneToOneIsReplace as true because each item yields at most one result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using static Utilities.Enumerables;
using static Utilities.ExplicitDisposable;

namespace Utilities
{
    public static class SourceSet
    {
        public static ISourceSet<T> Create<T>(Func<IDisposableSet<T>> produce) where T : class
        {
            return new SourceSet<T>(produce);
        }
        public static ISourceSet<T> Lazy<T>(Func<IEnumerable<T>> getItems, bool isThreadSafe = true) where T : class
        {
            // The items are fetched once, on first production, and the resulting set is shared by
            // every later production; isThreadSafe decides whether Lazy guards that first call
            // across threads.
            var lazy = new Lazy<IObservableSet<T>>(() => new ObservableSet<T>(getItems()), isThreadSafe);
            return new SourceSet<T>(() => new DisposableSet<T>(lazy.Value));
        }
        public static IEnumerable<T> AsEnumerable<T>(this ISourceSet<T> sourceSet) => new SourceSetEnumerable<T>(sourceSet);

        public static ISourceSet<T> ToSourceSet<T>(this BindingList<T> bindingList) where T : class
        {
            return new SourceSet<T>(() => new DisposableSetFromBindingList<T>(bindingList));
        }

        public static ISourceSet<T> ToSourceSet<T>(this IObservableSet<T> set)
        {
            return new SourceSet<T>(() => new DisposableSet<T>(set));
        }
        public static ISourceSet<T> ToSourceSet<T>(this IPropertySource<T> source) where T : class
        {
            return new SourceSet<T>(() => new PropertyDisposableSet<T>(source));
        }

        public static IDisposableList<T> ProduceBindingList<T>(this ISourceSet<T> set, IComparer<T> comparer = null)
        {
            return new BindingListSet<T>(set, comparer);
        }
        public static IDisposableList<T> ProduceBindingList<T>(this ISourceSet<T> set, bool sorted)
        {
            // Sorted mode uses Comparer<T>.Default, which throws at the first comparison if T has
            // no default ordering.
            return set.ProduceBindingList(sorted ? Comparer<T>.Default : null);
        }
        public static IDisposable Subscribe<T>(this ISourceSet<T> set, Action<IDisposableSet<T>, ISetChangedEventArgs<T>> setChanged) where T : class
        {
            var disposableSet = set.Produce();
            var subscription = disposableSet.Subscribe(args => setChanged(disposableSet, args));
            // Disposes the subscription before the set, so the callback stops before the set it
            // reports on is released.
            return ExplicitDisposable.Create(() =>
            {
                subscription.Dispose();
                disposableSet.Dispose();
            });
        }

        public static ISourceSet<T> Unit<T>(T value) where T : class
        {
            return new SourceSet<T>(() => new UnitDisposableSet<T>(value));
        }

        /// <summary>
        /// Unlike Unit, the values go into one observable set built now, and every production wraps
        /// that same set.
        /// </summary>
        public static ISourceSet<T> Units<T>(params T[] values) where T:class => new ObservableSet<T>(values).ToSourceSet();

        public static ISourceSet<T> Empty<T>() where T : class
        {
            return new SourceSet<T>(() => new EmptyDisposableSet<T>());
        }

        public static ISourceSet<T> SelectMany<S, T>(this ISourceSet<S> source, Func<S, ISourceSet<T>> selector, bool oneToOneIsReplace) where T : class
        {
            return new SourceSet<T>(() => new SelectManyDisposableSet<S, T>(source, selector, oneToOneIsReplace));
        }
        public static ISourceSet<T> SelectMany<S, T>(this ISourceSet<S> source, Func<S, ISourceSet<T>> selector) where T : class
        {
            return source.SelectMany(selector, false);
        }
        public static ISourceSet<T> Select<S, T>(this ISourceSet<S> source, Func<S, T> selector) where T : class
        {
            return source.SelectMany(s => Unit(selector(s)), true);
        }
        public static ISourceSet<T> Where<T>(this ISourceSet<T> source, Func<T, bool> condition) where T : class
        {
            return source.SelectMany(s => condition(s) ? Unit(s) : Empty<T>(), true);
        }
        public static ISourceSet<T> OfType<T>(this ISourceSet<object> source) where T : class
        {
            return source.SelectMany(s => s is T t ? Unit(t) : Empty<T>(), true);
        }
        public static ISourceSet<T> Cast<T>(this ISourceSet<object> source) where T : class
        {
            // An item that is not a T throws InvalidCastException when the selector runs for it,
            // not when Cast is called.
            return source.Select(s => (T)s);
        }
        public static ISourceSet<T> Concat<T>(this ISourceSet<T> left, ISourceSet<T> right) where T : class
        {
            // The two sets become the items of a fixed outer set, and flattening merges their
            // contents into one set.
            return new ObservableSet<ISourceSet<T>>(new[] { left, right })
                .ToSourceSet()
                .SelectMany(set => set);
        }
        public static ISourceSet<T> Concat<T>(this ISourceSet<T> left, params ISourceSet<T>[] right) where T:class
        {
            return new ObservableSet<ISourceSet<T>>(Enumerables.Unit(left).Concat(right))
                .ToSourceSet()
                .SelectMany(set => set);
        }
        public static ISourceSet<T> Flatten<T>(this ISourceSet<ISourceSet<T>> source) where T : class
        {
            return source.SelectMany(set=>set);
        }
        public static ISourceSet<T> Flatten<T>(this ISourceSet<T> source, Func<T, ISourceSet<T>> getChildren) where T : class
        {
            // Each item contributes itself plus its flattened children; getChildren runs only when
            // the selector is invoked for an item, so the recursion is not unrolled when Flatten
            // is called.
            return source.SelectMany(t => 
                SourceSet.Unit(t).Concat(
                    getChildren(t).Flatten(getChildren)));
        }
    }
}
