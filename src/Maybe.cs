/*
 * Extension methods building an optional-value algebra over IMaybe and IMaybe<T>. They cover
 * construction (Just, Nothing), guards that keep a value only when a test passes, joins that run a
 * continuation only when the left side has a value, fallbacks through Or, and bridges to and from
 * sequences. Most operations are expressed through And, which returns Nothing for an empty left
 * side without invoking the continuation. Select, SelectMany and Where let these values appear in
 * C# query syntax.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Utilities
{
    public static class Maybe
    {

        #region IMaybe<Void> Helpers
        
        /// <summary>
        /// A single shared instance is returned by every Just() call, so the void case allocates
        /// nothing per call.
        /// </summary>
        private static readonly MaybeValue<Void> JustVoid = new MaybeValue<Void>(Void.Instance);
        
        #endregion
        
        
        // Static methods
        public static IMaybe<Void> ToVoid(this IMaybe condition)
            => condition.HasValue
                ? Just() //Call function to prevent TypeName.JustVoid call
                : Nothing<Void>();
        
        
        // ToMaybe shortcuts
        public static IMaybe<Void> Just() => JustVoid;
        public static IMaybe<T> Just<T>(T value) => new MaybeValue<T>(value);
        public static IMaybe<Void> Nothing() => Nothing<Void>();
        /// <summary>
        /// Returns the shared MaybeValue&lt;T&gt;.Nothing rather than creating a new object.
        /// </summary>
        public static IMaybe<T> Nothing<T>() => MaybeValue<T>.Nothing;
        
        
        
        // Conditions
        public static IMaybe<T> When<T>(this T obj, Func<T, bool> func) => Just(obj).If(func);
        /// <summary>
        /// Each When overload starts from Just(obj) and applies If, so the result holds obj only
        /// when the test or flag is true.
        /// </summary>
        public static IMaybe<T> When<T>(this T obj, Func<bool> func)    => Just(obj).If(func);
        public static IMaybe<T> When<T>(this T obj, bool  value)        => Just(obj).If(value);
        
        // IMaybe<Void> conditions
        public static IMaybe<Void> WhenTrue(this bool boolean) => !boolean ? Nothing<Void>() : Just();
        
        // IMaybe<T> conditions
        public static IMaybe<T> WhenAs<T>(this object obj) where T : class => Just(obj).IfAs<T>();
        /// <summary>
        /// The null test uses ReferenceEquals, so a non-null value-type instance is always kept.
        /// </summary>
        public static IMaybe<T> WhenNotNull<T>(this T obj) => Just(obj).IfNotNull();
        /// <summary>
        /// Both bounds are inclusive, as in IfInRange below.
        /// </summary>
        public static IMaybe<T> WhenInRange<T>(this T obj, T from, T to) where T : IComparable => Just(obj).IfInRange(from, to);
        
        /// <summary>
        /// Returns the first element wrapped and stops without enumerating the rest. An empty
        /// sequence gives Nothing.
        /// </summary>
        public static IMaybe<T> WhenFirst<T>(this IEnumerable<T> enumerable)
        {
            foreach (T element in enumerable)
                return Just(element);
            return MaybeValue<T>.Nothing;
        }
        
        /// <summary>
        /// Where filters lazily, so the condition runs only until the first match.
        /// </summary>
        public static IMaybe<T> WhenFirst<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
        {
            foreach (T element in enumerable.Where(condition))
                return Just(element);
            return MaybeValue<T>.Nothing;
        }
        /// <summary>
        /// Rejects null, empty and whitespace-only strings; for example, "  " becomes Nothing.
        /// </summary>
        public static IMaybe<string> IfNotBlank(this IMaybe<string> maybe) => maybe.If(str => !string.IsNullOrWhiteSpace(str));
        
        
        
        // Reads
        public static R Read<T, R>(this IMaybe<T> left, Func<T, R> thenFunc, R elseValue)
            => left.HasValue ? thenFunc(left.Value) : elseValue;
        /// <summary>
        /// Unlike the overload that takes an else value, this one computes the fallback only when
        /// the maybe is empty.
        /// </summary>
        public static R Read<T, R>(this IMaybe<T> left, Func<T, R> thenFunc, Func<R> elseFunc)
            => left.HasValue ? thenFunc(left.Value) : elseFunc();
        
        // Joins
        public static IMaybe<R> And<T, R>(this IMaybe<T> left, Func<T, IMaybe<R>> right)
            => left.HasValue ? right(left.Value) : MaybeValue<R>.Nothing;

        public static IMaybe And<T>(this IMaybe<T> left, Func<T, IMaybe> right)
            => left.HasValue ? right(left.Value) : Nothing();

        public static IMaybe<R> And<R>(this IMaybe left, Func<IMaybe<R>> right)
            => left.HasValue ? right() : MaybeValue<R>.Nothing;

        public static IMaybe And(this IMaybe left, Func<IMaybe> right)
            => left.HasValue ? right() : Nothing();

        /// <summary>
        /// In these two overloads the caller has already evaluated right before the call, whatever
        /// left holds. The Func overloads above defer it instead.
        /// </summary>
        public static IMaybe And(this IMaybe left, IMaybe right)
            => left.HasValue ? right : Nothing();
    
        public static IMaybe<R> And<R>(this IMaybe left, IMaybe<R> right)
            => left.HasValue ? right : MaybeValue<R>.Nothing;

        /// <summary>
        /// Keeps both values: Just(2) with right returning Just("a") gives Just((2, "a")). Nothing
        /// from either side gives Nothing.
        /// </summary>
        public static IMaybe<Tuple<L, R>> AndAlso<L, R>(this IMaybe<L> left, Func<L, IMaybe<R>> right)
            => left.And(_left =>
                right(_left).Select(_right =>
                    Tuple.Create(_left, _right)
                )
            );
        
        /// <summary>
        /// Returns left itself when it has a value, otherwise right. The Func forms call right only
        /// when left is empty.
        /// </summary>
        public static IMaybe<T> Or<T>(this IMaybe<T> left, IMaybe<T> right)
            => left.HasValue ? left : right;

        public static IMaybe<T> Or<T>(this IMaybe<T> left, Func<IMaybe<T>> right)
            => left.HasValue ? left : right();

        /// <summary>
        /// Mixing a typed left with an untyped right yields the untyped IMaybe.
        /// </summary>
        public static IMaybe Or<T>(this IMaybe<T> left, IMaybe right)
            => left.HasValue ? left : right;

        public static IMaybe Or<T>(this IMaybe<T> left, Func<IMaybe> right)
            => left.HasValue ? left : right();

        public static IMaybe Or(this IMaybe left, IMaybe right)
            => left.HasValue ? left: right;

        public static IMaybe Or(this IMaybe left, Func<IMaybe> right)
            => left.HasValue ? left: right();

        // Conditionals
        public static IMaybe<T> If<T>(this IMaybe<T> condition, Func<T, bool> func)
            => condition.And(val => func(val) ? condition : MaybeValue<T>.Nothing);

        /// <summary>
        /// On success these return the original condition object rather than rewrapping its value.
        /// The Func&lt;bool&gt; form calls func only when condition has a value.
        /// </summary>
        public static IMaybe<T> If<T>(this IMaybe<T> condition, Func<bool> func)
            => condition.And(val => func() ? condition : MaybeValue<T>.Nothing);

        public static IMaybe<T> If<T>(this IMaybe<T> condition, bool value)
            => condition.And(val => value ? condition : MaybeValue<T>.Nothing);
        
        
        public static IMaybe<T> IfNotNull<T>(this IMaybe<T> condition)
            => condition.If(obj => !ReferenceEquals(obj, null));
        
        /// <summary>
        /// An object that is not a T becomes null under 'as' and is then dropped by IfNotNull. A
        /// null input is dropped the same way.
        /// </summary>
        public static IMaybe<T> IfAs<T>(this IMaybe<object> condition) where T: class
            => condition.Select(obj => obj as T).IfNotNull();
        
        /// <summary>
        /// Both bounds are inclusive: with from 1 and to 5, the values 1 and 5 pass and 6 fails.
        /// </summary>
        public static IMaybe<T> IfInRange<T>(this IMaybe<T> condition, T from, T to) where T: IComparable
            => condition.If(v => v.CompareTo(from) >= 0 && !(v.CompareTo(to) > 0));
        
        
        /// <summary>
        /// Runs action only when the maybe is empty and returns the same maybe, so it can sit in
        /// the middle of a chain.
        /// </summary>
        public static IMaybe<T> ElseDo<T>(this IMaybe<T> condition, Action action)
        {
            if (!condition.HasValue)
                action();
            return condition;
        }
        public static IMaybe ElseDo(this IMaybe condition, Action action)
        {
            if (!condition.HasValue)
                action();
            return condition;
        }
        
        // Chaining
        public static IMaybe<R> Select<T, R>(this IMaybe<T> condition, Func<T, R> func)
            => condition.And(val => Just(func(val)));

        public static IMaybe<R> Select<R>(this IMaybe condition, Func<R> func)
            => condition.And(() => Just(func()));

        public static IMaybe<R> Select<R>(this IMaybe condition, R value)
            => condition.And(() => Just(value));

        /// <summary>
        /// Uses an explicit cast, so a value of the wrong type throws InvalidCastException instead
        /// of giving Nothing.
        /// </summary>
        public static IMaybe<T> Cast<T>(this IMaybe condition)
            => !condition.HasValue ? Maybe.Nothing<T>() : Maybe.Just((T) condition.Value);
            
        
        
        
        /// <summary>
        /// Selectors are tried in order, and the lazy sequence stops at the first one that returns
        /// a value. If condition is empty or no selector matches, the result is Nothing.
        /// </summary>
        public static IMaybe<TResult> Switch<TSource, TResult>(this IMaybe<TSource> condition, IEnumerable<Func<TSource, IMaybe<TResult>>> selectors)
            => condition.And(
                source => selectors
                    .Select(selector => selector(source))
                    .IfFirst()
            );
        public static IMaybe<TResult> Switch<TSource, TResult>(this IMaybe<TSource> condition, params Func<TSource, IMaybe<TResult>>[] selectors)
            => condition.Switch((IEnumerable<Func<TSource, IMaybe<TResult>>>) selectors);
        
        
        
        // Continuations
        public static IMaybe<T> Do<T>(this IMaybe<T> condition, Action<T> action)
        {
            // Runs the side effect only when there is a value and passes the same maybe on.
            if (condition.HasValue)
                action(condition.Value);
            return condition;
        }
        public static IMaybe<T> Do<T>(this IMaybe<T> condition, Action action)
        {
            if (condition.HasValue)
                action();
            return condition;
        }
        
        // Flattening
        public static IMaybe Flatten<T>(this IMaybe<IMaybe> maybe)
            => maybe.And(v => v);
        
        public static IMaybe<T> Flatten<T>(this IMaybe<IMaybe<T>> maybe)
            => maybe.And(v => v);

        /// <summary>
        /// Returns the first maybe that has a value, evaluating the sequence only up to that point.
        /// </summary>
        public static IMaybe IfFirst(this IEnumerable<IMaybe> conditions)
        {
            foreach (IMaybe condition in conditions.Where(c => c.HasValue))
                return condition;
            return Nothing();
        }

        public static IMaybe<T> IfFirst<T>(this IEnumerable<IMaybe<T>> conditions)
        {
            foreach (IMaybe<T> condition in conditions.Where(c => c.HasValue))
                return condition;
            return MaybeValue<T>.Nothing;
        }

        /// <summary>
        /// Drops empties and unwraps the rest; for example, [Just 1, Nothing, Just 3] yields 1, 3.
        /// </summary>
        public static IEnumerable<T> Purge<T>(this IEnumerable<IMaybe<T>> conditions)
            => conditions
                .Where(c => c.HasValue)
                .Select(c => c.Value);

        /// <summary>
        /// All-or-nothing: the first empty entry returns Nothing and discards the values collected
        /// so far. An empty input gives Just of an empty list.
        /// </summary>
        public static IMaybe<List<T>> Sequence<T>(this IEnumerable<IMaybe<T>> conditions)
        {
            var list = new List<T>();
            foreach (IMaybe<T> condition in conditions)
            {
                if (!condition.HasValue)
                    return MaybeValue<List<T>>.Nothing;
                list.Add(condition.Value);
            }

            return Just(list);
        }
        /// <summary>
        /// Turns a dictionary lookup into a maybe, so a missing key gives Nothing rather than an
        /// exception.
        /// </summary>
        public static IMaybe<T> TryGetValue<K, T>(this IReadOnlyDictionary<K, T> dictionary, K key)
            => dictionary.TryGetValue(key, out T value) ? Just(value) : MaybeValue<T>.Nothing;

        /// <summary>
        /// Yields the start value and then each value produced by getNext until it returns Nothing.
        /// If getNext never returns Nothing, the sequence is endless and must be consumed lazily.
        /// </summary>
        public static IEnumerable<T> Iterate<T>(this IMaybe<T> maybe, Func<T, IMaybe<T>> getNext)
        {
            while (maybe.HasValue)
            {
                yield return maybe.Value;
                maybe = getNext(maybe.Value);
            }
        }
        
        /// <summary>
        /// The tail is passed as a function, so getNext is not called while building the head node;
        /// an empty maybe gives the empty list.
        /// </summary>
        public static ILinkedList<T> LinkedList<T>(this IMaybe<T> maybe, Func<T, IMaybe<T>> getNext)
            => maybe.Read(
                value =>
                    Utilities.LinkedList.Cons(value, () =>
                        getNext(value).LinkedList(getNext)
                    ),
                () =>
                    Utilities.LinkedList.Empty<T>()
            );
        
        /// <summary>
        /// Yields at most one element: the value if present, otherwise nothing.
        /// </summary>
        public static IEnumerable<T> AsEnumerable<T>(this IMaybe<T> maybe)
        {
            if (maybe.HasValue)
                yield return maybe.Value;
        }
        
        public static IMaybe<T> ToMaybe<T>(this IUnionT<T> union) => 
            union.Leave(Maybe.Just, o => Maybe.Nothing<T>());
        
        
        /// <summary>
        /// Supports query syntax: from a in x from b in f(a) select g(a, b) gives Nothing as soon
        /// as x or f(a) is empty.
        /// </summary>
        public static IMaybe<T> SelectMany<S, M, T>(this IMaybe<S> source, Func<S, IMaybe<M>> middleSelector, Func<S, M, T> resultSelector)
            => source.And(s => 
                middleSelector(s).Select(m =>
                    resultSelector(s, m)
                )
            );


        public static IMaybe<T> Where<T>(this IMaybe<T> source, Func<T, bool> predicate)
            => source.If(predicate);

    }
    
    
}
