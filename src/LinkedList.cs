using System.Collections.Generic;
using System;
using System.Linq;

namespace Utilities
{
	public static class LinkedList
	{
		/// <summary>
		/// Creates a linked list backed by an enumerator. The enumerator
		/// is disposed when the list is fully enumerated.
		/// </summary>
		public static ILinkedList<T> FromEnumerator<T>(IEnumerator<T> enumerator)
		{
			return EnumeratorLinkedlist<T>.Next(enumerator);
		}

		/// <summary>
		/// Creates an ILinkedList from an IEnumerable. An enumerable which is
		/// already a linked list is returned as it is.
		/// </summary>
		public static ILinkedList<T> FromEnumerable<T>(IEnumerable<T> enumerable)
		{
			// Returning the same instance means callers share nodes with the argument; no copy is
			// made.
			if (enumerable is ILinkedList<T> linkedList) return linkedList;
			// Unlike FromEnumerator, this walks the whole source up front and disposes the
			// enumerator before returning, so an infinite enumerable never returns.
			using (var enumerator = enumerable.GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					var head = new MutableLinkedList<T>(enumerator.Current);
					var tail = head;
					while (enumerator.MoveNext())
					{
						var newTail = new MutableLinkedList<T>(enumerator.Current);
						// Tail is set after the node is built so the list is linked in source
						// order with one pass.
						tail.Tail = newTail;
						tail = newTail;
					}
					return head;
				}
				// An empty source yields the shared empty instance, not a new node.
				return Empty<T>();
			}
		}

		/// <summary>
		/// Creates an ILinkedList from an IEnumerable, reversed.
		/// </summary>
		public static ILinkedList<T> FromEnumerableReverse<T>(IEnumerable<T> enumerable)
		{
			// Each item is consed onto the front, so [1, 2, 3] becomes 3 -> 2 -> 1.
			var list = Empty<T>();
			foreach (var item in enumerable)
				list = Cons(item, list);
			return list;
		}

		/// <summary>
		/// Returns an empty linked list of the given type
		/// </summary>
		public static ILinkedList<T> Empty<T>()
		{
			return EmptyLinkedList<T>.Instance;
		}

		/// <summary>
		/// Creates a possibly infinite list.
		/// The tail will be evaluated only when requested, so it can be infinite.
		/// The caller must ensure that it's lazy.
		/// </summary>
		public static ILinkedList<T> Cons<T>(T head, Func<ILinkedList<T>> tail)
		{
			// The tail function is wrapped in Value.Lazy, so it runs only when Tail is first read.
			return new ConsLinkedList<T>(head, Value.Lazy(tail));
		}

		/// <summary>
		/// Creates a finite list where the tail is already known.
		/// </summary>
		public static ILinkedList<T> Cons<T>(T head, ILinkedList<T> tail)
		{
			// The tail is already a list, so no deferred work is stored.
			return new ConsLinkedList<T>(head, Value.Eager(tail));
		}

		/// <summary>
		/// Creates a finite list with a single item
		/// </summary>
		public static ILinkedList<T> Unit<T>(T value)
		{
			return Cons(value, Empty<T>());
		}

		/// <summary>
		/// Creates a list with the given sequence of values.
		/// </summary>
		public static ILinkedList<T> Units<T>(params T[] values)
		{
			// Goes through the IList overload, so nodes after the first are built only as Tail is
			// read.
			return values.AsLinkedList();
		}

		/// <summary>
		/// Returns ifAny applied to the head and tail of this LinkedList if not empty.
		/// Returns ifEmpty if this list is empty.
		/// </summary>
		public static T Read<S, T>(this ILinkedList<S> list, Func<S, ILinkedList<S>, T> ifAny, Func<T> ifEmpty)
		{
			if (!list.IsEmpty) return ifAny(list.Head, list.Tail);
			return ifEmpty();
		}

		/// <summary>
		/// Returns ifAny applied to the head and tail of this LinkedList if not empty.
		/// Returns ifEmpty if this list is empty.
		/// </summary>
		public static T Read<S, T>(this ILinkedList<S> list, Func<S, ILinkedList<S>, T> ifAny, T ifEmpty)
		{
			if (!list.IsEmpty) return ifAny(list.Head, list.Tail);
			return ifEmpty;
		}

		/// <summary>
		/// Converts an IList to an ILinkedList. This can take up extra memory since
		/// it creates the nodes instead of wrapping part of the list.
		/// </summary>
		public static ILinkedList<T> AsLinkedList<T>(this IList<T> list, int offset = 0)
		{
			// An offset at or past Count ends the list; this is the only stop condition.
			if (offset >= list.Count) return Empty<T>();
			// The lambda captures the list itself, so later changes to it can show up in tails not
			// yet read.
			return Cons(list[offset], () => AsLinkedList(list, offset + 1));
		}

		/// <summary>
		/// Converts an ICountable to an ILinkedList. This can take up extra memory since
		/// it creates the nodes instead of wrapping part of the collection.
		/// </summary>
		public static ILinkedList<T> AsLinkedList<T>(this ICountable<T> countable, int offset = 0)
		{
			if (countable is null) throw new ArgumentNullException(nameof(countable));
			if (offset >= countable.Count) return Empty<T>();
			return Cons(countable[offset], () => AsLinkedList(countable, offset + 1));
		}

		/// <summary>
		/// Converts an IIndexable to an ILinkedList. This can take up extra memory
		/// since it creates the nodes instead of wrapping part of the collection.
		/// </summary>
		public static ILinkedList<T> AsLinkedList<T>(this IIndexable<T> indexable, int offset = 0)
		{
			// There is no end check here: each Tail reads the next index, so the list ends only if
			// the indexer throws or the caller stops reading.
			return Cons(indexable[offset], () => AsLinkedList(indexable, offset + 1));
		}

		/// <summary>
		/// Appends two linked lists.
		/// </summary>
		public static ILinkedList<T> Append<T>(this ILinkedList<T> left, Func<ILinkedList<T>> right)
		{
			// Only the left list is walked; right is called only once left runs out, so it may be
			// infinite or costly.
			return left.Read(
				(head, tail) => Cons(head, () => tail.Append(right)),
				ifEmpty: right);
		}

		/// <summary>
		/// Appends two linked lists.
		/// </summary>
		public static ILinkedList<T> Append<T>(this ILinkedList<T> left, ILinkedList<T> right)
		{
			// The right list is reused as the final tail, so both results share its nodes.
			return left.Read(
				(head, tail) => Cons(head, () => tail.Append(right)),
				ifEmpty: right);
		}

		/// <summary>
		/// Projects each element of a sequence to a linked list and flattens the resulting sequences into one sequence.
		/// </summary>
		public static ILinkedList<T> SelectMany<S, T>(this ILinkedList<S> source, Func<S, ILinkedList<T>> selector)
		{
			// The rest of the source is wrapped in a function so it is projected only after the
			// current inner list is used up.
			return source.Read(
				(head, tail) => selector(head).Append(() => tail.SelectMany(selector)),
				ifEmpty: Empty<T>());
		}

		/// <summary>
		/// Projects each element of a linked list into a new form.
		/// </summary>
		public static ILinkedList<T> Select<S, T>(this ILinkedList<S> source, Func<S, T> selector)
		{
			// The selector runs for the head as soon as Select is called; later elements are
			// projected one by one as tails are read.
			return source.Read(
				(head, tail) => Cons(selector(head), () => tail.Select(selector)),
				() => Empty<T>());
		}

		/// <summary>
		/// Projects each element of a linked list into a new form.
		/// Unlike Select, this strictly computes results in the order they're requested
		/// once requested. This is needed for scenarios with side-effects such as
		/// concurrent programs sensitive to timing
		/// </summary>
		public static ILinkedList<T> SelectEager<S, T>(this ILinkedList<S> source, Func<S, T> selector)
		{
			// Build the tail of the list first to ensure side-effects and
			// evaluations happen in order without depending on lazy behavior
			// which may change in the future.

			MutableLinkedList<T> first = new MutableLinkedList<T>(default(T));
			// The first node is a placeholder so the loop needs no special case for the head; its
			// default value is never returned.
			MutableLinkedList<T> prev = first;
			// This walks the whole source, so an infinite source never returns.
			while (!source.IsEmpty)
			{
				var next = new MutableLinkedList<T>(selector(source.Head));
				prev.Tail = next;
				prev = next;

				source = source.Tail;
			}

			// For an empty source this is the placeholder's Tail, never set in the loop.
			return first.Tail;
		}

		/// <summary>
		/// Casts each element of a linked list to the given type.
		/// </summary>
		public static ILinkedList<T> Cast<T>(this ILinkedList<object> list)
		{
			// A value that is not a T throws InvalidCastException only when that element is
			// reached.
			return list.Select(val => (T)val);
		}

		/// <summary>
		/// Filters the elements in this list matching the given criteria.
		/// </summary>
		public static ILinkedList<T> Where<T>(this ILinkedList<T> source, Func<T, bool> selector)
		{
			// A non-matching head recurses right away, so a long run of rejected items is skipped
			// eagerly and deepens the call stack.
			return source.Read(
				(head, tail) => selector(head) ? Cons(head, () => tail.Where(selector)): tail.Where(selector),
				Empty<T>());
		}

		/// <summary>
		/// Filters the elements in this list which can be cast to the given type.
		/// </summary>
		public static ILinkedList<T> OfType<T>(this ILinkedList<object> list)
		{
			// Items that are not T are skipped right away, as in Where.
			return list.Read(
				(head, tail) => head is T val ? Cons(val, () => tail.OfType<T>()) : tail.OfType<T>(),
				Empty<T>());
		}

		/// <summary>
		/// Creates an infinite list using a seed object and a function which can
		/// generate the next element from the previous one. The head of the list
		/// will be the seed. Calls to Tail will call the next-generating function
		/// until the callee stops enumerating.
		/// </summary>
		public static ILinkedList<T> Iterate<T>(T start, Func<T, T> getNext)
		{
			// getNext runs once per Tail read, so Iterate(1, n => n * 2) gives 1, 2, 4, 8, ...
			return Cons(start, () => Iterate(getNext(start), getNext));
		}

		/// <summary>
		/// Returns the given number of elements from the current list, discarding
		/// the rest. This method is not lazy, it will enumerate the first N entries
		/// immediately.
		/// </summary>
		public static ILinkedList<T> Take<T>(this ILinkedList<T> list, int count)
		{
			// A count of zero or less gives an empty list even when the source has items.
			return list.Read(
				(head, tail) => count <= 0 ? Empty<T>() : Cons(head, () => tail.Take(count - 1)),
				Empty<T>());
		}

		/// <summary>
		/// Takes elements from the list until the given condition is false
		/// </summary>
		public static ILinkedList<T> TakeWhile<T>(this ILinkedList<T> list, Func<T, bool> condition)
		{
			// The first false condition ends the list; later items are never tested.
			return list.Read(
				(head, tail) => condition(head) ? Cons(head, () => tail.TakeWhile(condition)) : Empty<T>(),
				Empty<T>());
		}

		/// <summary>
		/// Returns a list of Int32 containing a range of values starting at the given
		/// index and containing the given count of values.
		/// </summary>
		public static ILinkedList<int> Range(int start, int count)
		{
			// Range(5, 3) gives 5, 6, 7; a count of zero or less gives an empty list.
			return Iterate(start, n => n + 1).Take(count);
		}

		/// <summary>
		/// Combines two lists using a selector. The shortest list's length will be used.
		/// </summary>
		public static ILinkedList<TResult> Zip<TLeft, TRight, TResult>(
			this ILinkedList<TLeft> left, ILinkedList<TRight> right, Func<TLeft, TRight, TResult> selector)
		{
			// Both heads must exist, so the result stops at the shorter list, e.g. lengths 3 and 5
			// give 3.
			return left.Read(
				(lh, lt) => right.Read(
					(rh, rt) => Cons(selector(lh, rh), () => lt.Zip(rt, selector)),
					ifEmpty: Empty<TResult>()),
				ifEmpty: Empty<TResult>());
		}

		/// <summary>
		/// Applies an aggregator method over sucessive items in a list, allowing any effect
		/// that could be performed using a for-loop.
		/// </summary>
		public static T Aggregate<S, T>(this ILinkedList<S> list, T seed, Func<T, S, T> aggregator)
		{
			// A loop is used, not recursion, so long lists do not deepen the stack.
			var ptr = list;
			while (!ptr.IsEmpty)
			{
				seed = aggregator(seed, ptr.Head);
				ptr = ptr.Tail;
			}
			return seed;
		}

		/// <summary>
		/// Applies the given aggregator over the first item to seed the loop and then each following item.
		/// </summary>
		public static T Aggregate<T>(this ILinkedList<T> list, Func<T, T, T> aggregator)
		{
			// The list is read as having a head, so it must be non-empty.
			return list.Tail.Aggregate(list.Head, aggregator);
		}

		/// <summary>
		/// Counts the number of elements in a list. Yes this requires enumerating the entire list.
		/// </summary>
		public static int Count<T>(this ILinkedList<T> list)
		{
			return list.Aggregate(0, (l, _) => l + 1);
		}

		/// <summary>
		/// Sums the elements in a list.
		/// </summary>
		public static int Sum(this ILinkedList<int> list)
		{
			// Uses unchecked int addition by default, so large totals wrap around.
			return list.Aggregate(0, (l, r) => l + r);
		}

		/// <summary>
		/// This is an O(n) operation for lists where n is the number of elements before the given index.
		/// The LinkedList type is not designed for random access, but this is added for convenience.
		/// If you want to call this repeatedly on a list, consider converting to a List (via ToList)
		/// </summary>
		public static T ItemAt<T>(this ILinkedList<T> list, int index)
		{
			var curList = list;
			// A negative index runs no steps and gives the head; an index at or past the length
			// reads past the end of the list.
			for (; index > 0; index--)
			{
				curList = curList.Tail;
			}
			return curList.Head;
		}

		/// <summary>
		/// Copies the list into a new singly-linked list in reverse order
		/// </summary>
		public static ILinkedList<T> Reverse<T>(this ILinkedList<T> source)
		{
			// This enumerates the whole list, so it never returns on an infinite list.
			return FromEnumerableReverse(source);
		}

		/// <summary>
		/// Removes the given item from the list, returning a new list without the item. All other
		/// items with the same position end up in the same position, even if the item being removed
		/// is at the head.
		/// </summary>
		public static ILinkedList<T> Remove<T>(this ILinkedList<T> source, T item, IEqualityComparer<T> comparer)
		{
			// Every matching item is removed, not just the first.
			return source.Read(
				(head, tail) => comparer.Equals(item, head)
								? tail.Remove(item, comparer)
								: Cons(head, () => tail.Remove(item, comparer)),
				EmptyLinkedList<T>.Instance);
		}

		/// <summary>
		/// Returns a new list with the given item inserted after the given matching item in the list.
		/// Nothing is inserted if the 'item' is not found. Existing elements of the list remain
		/// in the same positions in a new list.
		/// </summary>
		public static ILinkedList<T> InsertAfter<T>(this ILinkedList<T> source, T item, T newItem, IEqualityComparer<T> comparer)
		{
			// Unlike Remove, the rest is built eagerly at each non-matching node, so the whole
			// list up to each match is walked right away.
			return source.Read(
				(head, tail) => comparer.Equals(item, head)
								? Cons(head, Cons(newItem, () => tail.InsertAfter(item, newItem, comparer)))
								: Cons(head, tail.InsertAfter(item, newItem, comparer)),
				EmptyLinkedList<T>.Instance);
		}

		/// <summary>
		/// Returns a new list with the given item inserted before the given matching item in the list.
		/// Nothing is inserted if the 'item' is not found. Existing elements of the list remain
		/// in the same positions in a new list.
		/// </summary>
		public static ILinkedList<T> InsertBefore<T>(this ILinkedList<T> source, T item, T newItem, IEqualityComparer<T> comparer)
		{
			// Every matching item gets newItem placed before it, not just the first.
			return source.Read(
				(head, tail) => comparer.Equals(item, head)
								? Cons(newItem, Cons(head, () => tail.InsertBefore(item, newItem, comparer)))
								: Cons(head, tail.InsertBefore(item, newItem, comparer)),
				EmptyLinkedList<T>.Instance);
		}

		/// <summary>
		/// Removes the given item from the list, returning a new list without the item. All other
		/// items with the same position end up in the same position, even if the item being removed
		/// is at the head.
		/// </summary>
		public static ILinkedList<T> Remove<T>(this ILinkedList<T> source, T item) => source.Remove(item, EqualityComparer<T>.Default);

		/// <summary>
		/// Returns a new list with the given item inserted after the given matching item in the list.
		/// Nothing is inserted if the 'item' is not found. Existing elements of the list remain
		/// in the same positions in a new list.
		/// </summary>
		public static ILinkedList<T> InsertAfter<T>(this ILinkedList<T> source, T item, T newItem) => source.InsertAfter(item, newItem, EqualityComparer<T>.Default);

		/// <summary>
		/// Returns a new list with the given item inserted before the given matching item in the list.
		/// Nothing is inserted if the 'item' is not found. Existing elements of the list remain
		/// in the same positions in a new list.
		/// </summary>
		public static ILinkedList<T> InsertBefore<T>(this ILinkedList<T> source, T item, T newItem) => source.InsertBefore(item, newItem, EqualityComparer<T>.Default);

		/// <summary>
		/// Enumerates each non-empty sub-list of the list, starting with the list itself.
		/// </summary>
		public static IEnumerable<ILinkedList<T>> ExplicitEnumerator<T>(this ILinkedList<T> source)
		{
			// Each yielded value is the sub-list starting at that node, so for a, b, c it gives
			// [a,b,c], [b,c], [c].
			while (!source.IsEmpty)
			{
				yield return source;
				source = source.Tail;
			}
		}
	}
}
