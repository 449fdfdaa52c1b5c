/*
 * Provides the node types behind ILinkedList: a shared empty list, immutable cons cells whose tail
 * comes from an IValue, mutable nodes whose tail can be set after creation, and nodes that pull
 * items from an IEnumerator as their tails are read. Every type except MutableLinkedList gets its
 * enumeration from EnumerableLinkedList, and every enumerator here is a LinkedListEnumerator that
 * walks Head and Tail. The static LinkedList helpers are what create these nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Utilities
{
    public class LinkedListEnumerator<T> : IEnumerator<T>
    {
        private ILinkedList<T> _Current;

        object IEnumerator.Current
        {
            get
            {
                return _Current.Head;
            }
        }

        public T Current
        {
            get
            {
                return _Current.Head;
            }
        }

        public LinkedListEnumerator(ILinkedList<T> start)
        {
            // Starts on a placeholder cell whose tail is the given list, so the first MoveNext
            // steps onto the first real node and an empty list yields nothing; reading Current
            // before any MoveNext gives default(T).
            _Current = LinkedList.Cons(default(T), start);
        }

        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            // Advances first and then reports whether an item remains; calling it again after it
            // returned false reads Tail of an empty list, which throws for EmptyLinkedList.
            _Current = _Current.Tail;
            return !_Current.IsEmpty;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }
    }

    public abstract class EnumerableLinkedList<T> : ILinkedList<T>
    {
        public abstract bool IsEmpty { get; }
        public abstract T Head { get; }
        public abstract ILinkedList<T> Tail { get; }

        #region IEnumerable<T>

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new LinkedListEnumerator<T>(this);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new LinkedListEnumerator<T>(this);
        }
        #endregion
    }

    public class EmptyLinkedList<T> : EnumerableLinkedList<T>
    {
        /// <summary>
        /// The private constructor means this is the only instance per T, and LinkedList.Empty
        /// hands it out.
        /// </summary>
        public static readonly EmptyLinkedList<T> Instance = new EmptyLinkedList<T>();

        public override bool IsEmpty
        {
            get
            {
                return true;
            }
        }

        public override T Head
        {
            get
            {
                // Head and Tail both throw here, so callers check IsEmpty first, as Read does.
                throw new InvalidOperationException("Cannot access an empty linked list.");
            }
        }

        public override ILinkedList<T> Tail
        {
            get
            {
                throw new InvalidOperationException("Cannot access an empty linked list.");
            }
        }

        private EmptyLinkedList()
        {
        }
    }

    public class ConsLinkedList<T> : EnumerableLinkedList<T>
    {
        private readonly T _Head;
        /// <summary>
        /// Tail is read through this IValue on each access; LinkedList.Cons passes either an eager
        /// value or a lazy one built from a function.
        /// </summary>
        private readonly IValue<ILinkedList<T>> _Tail;

        public override bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        public override T Head
        {
            get
            {
                return _Head;
            }
        }

        public override ILinkedList<T> Tail
        {
            get
            {
                return _Tail.Value;
            }
        }

        public ConsLinkedList(T head, IValue<ILinkedList<T>> tail)
        {
            _Head = head;
            _Tail = tail;
        }
    }

    public class MutableLinkedList<T> : ILinkedList<T>
    {
        private readonly T _Head;
        /// <summary>
        /// Settable so builders such as FromEnumerable and SelectEager can link nodes in a single
        /// forward pass; a new node starts with the empty list as its tail.
        /// </summary>
        public ILinkedList<T> Tail { get; set; }

        public bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        public T Head
        {
            get
            {
                return _Head;
            }
        }

        ILinkedList<T> ILinkedList<T>.Tail
        {
            get
            {
                return Tail;
            }
        }

        public MutableLinkedList(T head)
        {
            _Head = head;
            Tail = LinkedList.Empty<T>();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new LinkedListEnumerator<T>(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new LinkedListEnumerator<T>(this);
        }
    }

    public class EnumeratorLinkedlist<T> : EnumerableLinkedList<T>
    {
        private readonly T _Head;
        private readonly IValue<ILinkedList<T>> _Tail;
        private readonly IEnumerator<T> Enumerator;

        public override bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        public override T Head
        {
            get
            {
                return _Head;
            }
        }

        public override ILinkedList<T> Tail
        {
            get
            {
                return _Tail.Value;
            }
        }

        public EnumeratorLinkedlist(IEnumerator<T> enumerator)
        {
            Enumerator = enumerator;
            // Reads Current at construction, so a node must only be made right after a MoveNext
            // that returned true, which Next guarantees.
            _Head = enumerator.Current;
            // All nodes share the one enumerator; the next node is produced by advancing it again.
            _Tail =  Value.Lazy<ILinkedList<T>>(() => Next(enumerator));
        }

        public static ILinkedList<T> Next(IEnumerator<T> enumerator)
        {
            if (enumerator.MoveNext())
            {
                return new EnumeratorLinkedlist<T>(enumerator);
            }
            else
            {
                // The enumerator is disposed only when it runs out, so a list that is not read to
                // its end never reaches this call.
                enumerator.Dispose();
                return LinkedList.Empty<T>();
            }
        }
    }
}
