/*
 * Lazily enumerates a tree described by a function that returns a node's children: depth-first
 * preorder by recursion and level order with a queue, each with a variant that leaves out the
 * root. In the preorder code a null child collection ends that branch, while the breadth-first
 * code enumerates what children returns directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
	public static class TreeTraverse
	{
		//
		// Equivalent to Haskell Data.Tree.flatten.
		//
		// Also called depth-first traversal.
		//
		public static IEnumerable<T> PreorderTraverse<T>(this T node, Func<T, IEnumerable<T>> childrenFor)
		{
			yield return node;

			var children = childrenFor(node);
			if (children != null)
			{
				foreach (var child in from n in children
				                      from t in n.PreorderTraverse(childrenFor)
				                      select t)
				{
					yield return child;
				}
			}
		}

		public static IEnumerable<T> AllChildNodes<T>(this T node, Func<T, IEnumerable<T>> childrenFor)
		{
			// Same as PreorderTraverse without the root: a root A with children B (which has child
			// C) and D yields B, C, D.
			var children = childrenFor(node);
			if (children != null)
			{
				foreach (var child in from n in children
				                      from t in n.PreorderTraverse(childrenFor)
				                      select t)
				{
					yield return child;
				}
			}
		}

		//
		// Also called level-order traversal.
		//
		public static IEnumerable<T> BreadthFirstTraversal<T>(T root, Func<T, IEnumerable<T>> children)
		{
			// The queue yields nodes by depth: for the same tree, A, B, D, C.
			var q = new Queue<T>();
			q.Enqueue(root);
			while (q.Count > 0)
			{
				var current = q.Dequeue();
				yield return current;
				foreach (var c in children(current))
				{
					q.Enqueue(c);
				}
			}
		}

		public static IEnumerable<T> BreadthFirstChildTraversal<T>(T root, Func<T, IEnumerable<T>> children)
		{
			return BreadthFirstTraversal(root, children).Skip(1);
		}
	}
}
