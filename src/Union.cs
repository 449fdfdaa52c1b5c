/*
 * A two-way result type: UnitUnion holds either a value (HasValue true) or an error, and the
 * static Union class creates these and adds operators over the union interfaces. Unit builds the
 * value case and Error builds the error case; the single-type-parameter builders use object for
 * the side left untyped. Most operators go through Leave, which calls exactly one of two functions
 * depending on HasValue. Bind, Then and Select continue on the value side, while Bind2, Then2,
 * Select2 and Else2 act on the error side. Complement swaps the two sides, which lets
 * WithComplement apply value-side operators to errors.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    internal class UnitUnion<T, E> : IUnion<T, E>, IUnionE<E>, IUnion, IUnionT<T>
    {
        /// <summary>
        /// Decides which of _Value and _Error is meaningful; the other holds its type's default.
        /// </summary>
        private readonly bool _HasValue;
        protected readonly T _Value;
        protected readonly E _Error;

        public bool HasValue => _HasValue;
        public T Value => GetValue();
        public E Error => GetError();

        /// <summary>
        /// These explicit members expose the active value or error as object for consumers that
        /// don't know the type parameters; value types are boxed.
        /// </summary>
        object IUnion.Value => Value;
        object IUnion.Error => Error;

        internal UnitUnion(bool hasValue, T value, E error)
        {
            _HasValue = hasValue;
            _Value = value;
            _Error = error;
        }

        /// <summary>
        /// Value and Error both read through these virtual getters, so Equals, GetHashCode and
        /// ToString also see anything a derived type returns.
        /// </summary>
        protected virtual T GetValue() => _Value;

        protected virtual E GetError() => _Error;

        /// <summary>
        /// Only the active side is compared. Two error unions with equal errors are equal whatever
        /// their value slots hold, and a value union never equals an error union.
        /// </summary>
        public bool Equals(UnitUnion<T, E> other)
        {
            if (other == null)
            {
                return false;
            }

            if (HasValue)
            {
                return other.HasValue
                    && EqualityComparer<T>.Default.Equals(Value, other.Value);
            }
            else
            {
                return !other.HasValue
                    && EqualityComparer<E>.Default.Equals(Error, other.Error);
            }
        }

        public override bool Equals(object obj) => Equals(obj as UnitUnion<T, E>);

        static int GetNullableHashCode<X>(X value)
            => value == null ? 0 : value.GetHashCode();
        
        /// <summary>
        /// Mixes HasValue with the hash of the active side. For example, a value whose hash is 0
        /// gives (17*23 + 1)*23 = 9016, because true hashes to 1. An error that hashes to 0 gives
        /// 391*23 = 8993.
        /// </summary>
        public override int GetHashCode()
            => (
                (17 * 23 + HasValue.GetHashCode()) * 23
                + (HasValue ? GetNullableHashCode(Value) : GetNullableHashCode(Error))
            );

        /// <summary>
        /// Calls ToString on the active side directly, so a null value or error here throws
        /// NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            if (!HasValue)
            {
                return Error.ToString();
            }
            else
            {
                return Value.ToString();
            }
        }
    }

    public static class Union
    {
        /// <summary>
        /// The value is stored as object, and the error slot gets default(E).
        /// </summary>
        public static IUnionE<E> Unit<E>(object value)
            => new UnitUnion<object, E>(true, value, default);
       
        public static IUnion<T, E> Unit<T, E>(T value)
            => new UnitUnion<T, E>(true, value, default);

        public static IUnionE<E> Error<E>(E error)
            => new UnitUnion<object, E>(false, null, error);

        public static IUnion<T, E> Error<T, E>(E error)
            => new UnitUnion<T, E>(false, default(T), error);

        /// <summary>
        /// For IUnionE the value side is untyped, so ifValue receives it as object.
        /// </summary>
        public static T Leave<E, T>(this IUnionE<E> source,
            Func<object, T> ifValue,
            Func<E, T> ifError)
        {
            if (!source.HasValue)
            {
                return ifError(source.Error);
            }
            else
            {
                return ifValue(source.Value);
            }
        }

        /// <summary>
        /// For IUnionT the error side is untyped, so ifError receives it as object.
        /// </summary>
        public static T Leave<S, T>(
            this IUnionT<S> source,
            Func<S, T> ifValue,
            Func<object, T> ifError
        )
        {
            if (!source.HasValue)
            {
                return ifError(source.Error);
            }
            else
            {
                return ifValue(source.Value);
            }
        }

        public static T Leave<LS, RS, T>(
            this IUnion<LS, RS> source, 
            Func<LS, T> ifValue,
            Func<RS, T> ifError
        )
        {
            if (!source.HasValue)
            {
                return ifError(source.Error);
            }
            else
            {
                return ifValue(source.Value);
            }
        }

        /// <summary>
        /// Unpacks a union whose value side is itself a union. An outer value holding an inner
        /// error goes to handle2; an outer error goes to handle3.
        /// </summary>
        public static T Leave<S1, S2, S3, T>(
            this IUnion<IUnion<S1, S2>, S3> source,
            Func<S1, T> handle1,
            Func<S2, T> handle2,
            Func<S3, T> handle3
        )
        {
            return source.Leave(
                inner => inner.Leave(handle1, handle2),
                handle3);
        }

        /// <summary>
        /// The selector runs only on a value. An error is wrapped again in a new error union of the
        /// result type rather than passed through as the same instance.
        /// </summary>
        public static IUnionE<E> Bind<S, E>(
            this IUnion<S, E> source,
            Func<S, IUnionE<E>> selector)
        {
            return source.Leave(
                selector,
                error => Error<E>(error)
            );
        }

        public static IUnion<T, E> Bind<S, T, E>(
            this IUnion<S, E> source,
            Func<S, IUnion<T, E>> selector
        )
        {
            return source.Leave(
                selector,
                error => Error<T, E>(error)
            );
        }

        /// <summary>
        /// Mirrors Bind on the error side: a value is rewrapped unchanged, and the selector
        /// receives the error and may recover it into a value.
        /// </summary>
        public static IUnionT<T> Bind2<T, E>(
            this IUnion<T, E> source,
            Func<E, IUnionT<T>> selector
        )
        {
            return source.Leave(
                value => Unit<T, E>(value),
                selector
            );
        }

        public static IUnion<S, E2> Bind2<S, E1, E2>(
            this IUnion<S, E1> source,
            Func<E1, IUnion<S, E2>> selector
        )
        {
            return source.Leave(
                value => Unit<S, E2>(value),
                selector
            );
        }

        /// <summary>
        /// Discards the value and calls selector only on success; on error the selector is never
        /// invoked.
        /// </summary>
        public static IUnionE<E> Then<E>(
            this IUnionE<E> source,
            Func<IUnionE<E>> selector
        )
        {
            return source.Leave(
                _ => selector(),
                error => Error<E>(error)
            );
        }

        public static IUnion<T, E> Then<T, E>(
            this IUnionE<E> source,
            Func<IUnion<T, E>> selector
        )
        {
            return source.Leave(
                _ => selector(),
                error => Error<T, E>(error)
            );
        }

        /// <summary>
        /// Calls selector only when the source holds an error; a value is passed on as Unit&lt;T,
        /// object&gt;.
        /// </summary>
        public static IUnionT<T> Then2<T>(
            this IUnionT<T> source,
            Func<IUnionT<T>> selector
        )
        {
            return source.Leave(
                value => Unit<T, object>(value),
                _ => selector()
            );
        }

        public static IUnion<T, E> Then2<T, E>(
            this IUnionT<T> source,
            Func<IUnion<T, E>> selector
        )
        {
            return source.Leave(
                value => Unit<T, E>(value),
                _ => selector()
            );
        }

        /// <summary>
        /// Maps a value through Bind. Unit(2) with x =&gt; x * 10 gives Unit(20), while an error
        /// keeps its content in a new union.
        /// </summary>
        public static IUnion<T, E> Select<S, T, E>(
            this IUnion<S, E> source,
            Func<S, T> selector
        )
        {
            return source.Bind(
                (S v) => Unit<T, E>(selector(v))
            );
        }

        /// <summary>
        /// Maps only the error. An error "e" with e =&gt; e.Length gives an error of 1, while a
        /// value passes through unchanged.
        /// </summary>
        public static IUnion<T, E2> Select2<T, E1, E2>(
            this IUnion<T, E1> source,
            Func<E1, E2> selector
        )
        {
            return source.Bind2(
                (E1 e) => Error<T, E2>(selector(e))
            );
        }

        /// <summary>
        /// Returns the source instance itself on a value; alt is evaluated by the caller either
        /// way. The function overload below receives the error and runs only on the error path.
        /// </summary>
        public static IUnion<T, E> Or<T, E>(this IUnion<T, E> source, IUnion<T, E> alt)
        {
            return source.Leave(
                _ => source,
                _ => alt
                );
        }

        public static IUnion<T, E> Or<T, E>(this IUnion<T, E> source, Func<E, IUnion<T, E>> alt)
        {
            return source.Leave(
                _ => source,
                alt
            );
        }

        /// <summary>
        /// alt is invoked only when the source holds an error.
        /// </summary>
        public static T Else<T, E>(this IUnion<T, E> source, Func<T> alt)
        {
            return source.Leave(
                t => t,
                e => alt()
            );
        }

        public static T Else<T, E>(this IUnion<T, E> source, T alt)
        {
            return source.Leave(
                t => t,
                e => alt
            );
        }

        /// <summary>
        /// The reverse of Else: returns the error, and calls alt only when the source holds a
        /// value.
        /// </summary>
        public static E Else2<T, E>(this IUnion<T, E> source, Func<E> alt)
        {
            return source.Leave(
                t => alt(),
                e => e
            );
        }

        public static E Else2<T, E>(this IUnion<T, E> source, E alt)
        {
            return source.Leave(
                t => alt,
                e => e
            );
        }

        public static T ElseNull<T, E>(this IUnion<T, E> source) where T : class
        {
            return source.Leave(
                t => t,
                e => null
            );
        }

        public static E ElseNull2<T, E>(this IUnion<T, E> source) where E : class
        {
            return source.Leave(
                t => null,
                e => e
            );
        }

        /// <summary>
        /// The value is cast with (T)o, which throws InvalidCastException when the object isn't a
        /// T; errors pass through.
        /// </summary>
        public static IUnion<T, E> Cast<T, E>(this IUnionE<E> source)
        {
            return source.Leave(
                o => Unit<T, E>((T)o),
                Error<T, E>
            );
        }

        public static IUnion<T, E> Cast2<T, E>(this IUnionT<T> source)
        {
            return source.Leave(
                Unit<T, E>,
                e => Error<T, E>((E)e)
            );
        }

        /// <summary>
        /// Casts whichever side is active, so a mismatch on that side throws InvalidCastException.
        /// </summary>
        public static IUnion<LT, RT> Cast<LT, RT>(this IUnion<object, object> source)
        {
            return source.Leave(
                o => Unit<LT, RT>((LT)o),
                o => Error<LT, RT>((RT)o)
            );
        }

        /// <summary>
        /// Turns a value into an error and an error into a value; applying Complement twice
        /// restores the original sides.
        /// </summary>
        public static IUnion<T, E> Complement<T, E>(this IUnion<E, T> source)
        {
            return source.Leave(
                Error<T, E>,
                Unit<T, E>
            );
        }

        /// <summary>
        /// Runs exactly one of the two actions, then returns the same instance, so the calls can be
        /// chained.
        /// </summary>
        public static IUnion<T, E> Do<T, E>(this IUnion<T, E> source, Action<T> onValue, Action<E> onError)
        {
            if (source.HasValue)
            {
                onValue(source.Value);
            }
            else
            {
                onError(source.Error);
            }

            return source;
        }

        public static IUnion<T, E> Do<T, E>(this IUnion<T, E> source, Action<T> onValue)
        {
            if (source.HasValue)
            {
                onValue(source.Value);
            }
            return source;
        }

        public static IUnionE<E> Do<E>(this IUnionE<E> source, Action onValue)
        {
            if (source.HasValue)
            {
                onValue();
            }
            return source;
        }

        public static IUnion<T, E> ElseDo<T, E>(this IUnion<T, E> source, Action<E> onError)
        {
            if (!source.HasValue)
            {
                onError(source.Error);
            }
            return source;
        }

        public static IUnionE<E> ElseDo<E>(this IUnionE<E> source, Action<E> onError)
        {
            if (!source.HasValue)
            {
                onError(source.Error);
            }
            return source;
        }

        /// <summary>
        /// Swaps the sides, lets selector work on the error as though it were a value, then swaps
        /// back. With x =&gt; x.Select(f), the error is mapped by f and a value passes through.
        /// </summary>
        public static IUnion<T, E2> WithComplement<T, E, E2>(this IUnion<T, E> union,
            Func<IUnion<E, T>, IUnion<E2, T>> selector)
            => selector(union.Complement()).Complement();

        /// <summary>
        /// On the error path, value is set to default(T) and false is returned.
        /// </summary>
        public static bool TryGetValue<T>(this IUnionT<T> union, out T value)
        {
            if (union.HasValue)
            {
                value = union.Value;
                return true;
            }
            else
            {
                value = default(T);
                return false;
            }
        }
        /// <summary>
        /// The reverse of TryGetValue: returns true only when there is no value, and sets error to
        /// default(E) otherwise.
        /// </summary>
        public static bool TryGetError<E>(this IUnionE<E> union, out E error)
        {
            if (!union.HasValue)
            {
                error = union.Error;
                return true;
            }
            else
            {
                error = default(E);
                return false;
            }
        }

        public static T Else<T>(this IUnionT<T> condition, T right) 
        {
            if (condition.HasValue)
                return condition.Value;
            else
                return right;
        }
        public static T Else<T>(this IUnionT<T> condition, Func<T> right) 
        {
            if (condition.HasValue)
                return condition.Value;
            else
                return right();
        }

        /// <summary>
        /// The fallback function receives the error, so the substitute value can depend on it.
        /// </summary>
        public static T Else<T,E>(this IUnion<T,E> union, Func<E, T> right)
        {
            if (union.HasValue)
                return union.Value;
            else
                return right(union.Error);
        }
        /// <summary>
        /// Returns default(T) on error, for example 0 for int or null for reference types.
        /// </summary>
        public static T ElseDefault<T>(this IUnionT<T> condition)
            => condition.Else(() => default(T));

        public static T ElseNull<T>(this IUnionT<T> condition) where T : class
        {
            if (condition.HasValue)
                return condition.Value;
            return null;
        }
        /// <summary>
        /// For value types the fallback is an empty T? rather than default(T).
        /// </summary>
        public static T? ElseNull<T>(this IUnionT<T?> condition) where T : struct
        {
            if (condition.HasValue)
                return condition.Value;
            return null;
        }

        /// <summary>
        /// getException is invoked only on the error path, so the exception is built only when it
        /// is thrown.
        /// </summary>
        public static T ElseThrow<T>(this IUnionT<T> condition, Func<Exception> getException)
        {
            if (condition.HasValue)
                return condition.Value;
            throw getException();
        }
    }
}
