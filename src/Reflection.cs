using System;
using System.Linq.Expressions;

namespace Utilities
{
	public struct MemberAccessInfo
	{
		public readonly object Instance;
		public readonly string MemberName;

		public MemberAccessInfo(object instance, string memberName)
		{
			Instance = instance;
			MemberName = memberName;
		}
	}

	public static class Reflection
	{
		public static MemberAccessInfo GetMemberAccessInfo<T>(Expression<Func<T>> memberAccessExpression)
		{
			// Only a body of the form () => obj.Member is accepted. A cast, method call or
			// constant fails here.
			if (memberAccessExpression.Body.NodeType != ExpressionType.MemberAccess)
			{
				throw new Exception("Expression must be a member access.");
			}
			var member = (MemberExpression)memberAccessExpression.Body;
			// The target part of the access is compiled and run on every call to obtain the
			// instance; a static member has no target, and its instance is null.
			var instance = member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
			return new MemberAccessInfo(instance, member.Member.Name);
		}
	}
}
