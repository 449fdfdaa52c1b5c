/*
 * Extends observable sets so a new listener can be brought up to date. Subscribe attaches a typed
 * callback and replays the current content to it as a reset made of additions, and
 * ToPropertySource builds on Subscribe to notify on every change. The cast helpers wrap a set
 * without copying, and edits made through them are cast back to the source item type.
 */
using System;
using System.Collections.Immutable;
namespace Utilities
{
	public static class ObservableSet
	{
		public static SetChangedEventArgs<T> ResetEventArgs<T>(this IObservableSet<T> set)
			where T : class
		{
			// The old items are empty and every current item appears as one Add change, so
			// applying these changes to an empty set rebuilds the content.
			return new SetChangedEventArgs<T>(
				ImmutableCollection.Create<T>(),
				from v in set.ToImmutable()
				select SetChangeInfo.Add(v)
			);
		}

		public static IDisposable Subscribe<T>(this IObservableSet<T> set, Action<ISetChangedEventArgs<T>> setChanged)
			where T : class
		{
			SetChangedEventHandler handler = (s,e) => setChanged((ISetChangedEventArgs<T>)e);

			// The handler is attached before the replay. The replay reaches only this handler, not
			// earlier subscribers, and an empty set gets no replay.
			set.SetChanged += handler;

			if (set.Count > 0)
			{
				handler(set, set.ResetEventArgs());
			}

			// Disposing detaches the same handler instance that was attached above.
			return ExplicitDisposable.Create(
				() => set.SetChanged -= handler
			);
		}

		public static IPropertySource<IImmutableCollection<T>> ToPropertySource<T>(this IObservableSet<T> set)
			where T : class
		{
			return PropertySource.Create(
				notify => set.Subscribe(
					(ISetChangedEventArgs<T> args) => notify()
				),
				() => set.ToImmutable()
			);
		}

		public static IEditableSet<T> ToEditable<T>(this IObservableSet<T> set, Action<T> add, Action<T> remove, Action<T,T> replace)
		{
			return new EditableSet<T>(set, add, remove, replace);
		}

		public static IObservableSet<T> Cast<T>(this IObservableSet<object> set)
		{
			return new CastedObservableSet<T>(set);
		}

		public static IEditableSet<T> Cast<S,T>(this IEditableSet<S> editable)
			where S : class
		{
			// Each edit converts its T back to S through object, so a value that is not an S
			// throws InvalidCastException before it reaches the source.
			return editable
				.Cast<T>()
				.ToEditable(
					v => editable.Add((S)(object)v),
					v => editable.Remove((S)(object)v),
					(o,n) => editable.Replace((S)(object)o, (S)(object)n)
				);
		}
	}
}
