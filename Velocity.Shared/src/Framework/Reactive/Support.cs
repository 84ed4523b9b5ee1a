/*
 * Turns a property-access lambda such as x => x.A.B into the PropertyInfo of each step. It first
 * removes a Convert wrapper, then walks outward from the last member read back to the lambda
 * parameter. Fields, method calls, and chains not rooted at the parameter raise ArgumentException.
 * Because it is an iterator, none of these checks run until the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reactive.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Velocity.Shared.Framework.Reactive
{
	public static class Support
	{
		internal static IEnumerable<PropertyInfo> GetPropertyChain<T>(Expression<Func<T, object>> expr)
		{
			return GetPropertyChain<T, object>(expr);
		}

		internal static IEnumerable<PropertyInfo> GetPropertyChain<T, TResult>(Expression<Func<T, TResult>> expr)
		{
			if (expr.NodeType != ExpressionType.Lambda)
				throw new ArgumentException("Property expression must be a lambda expression", "expr");

			var current = expr.Body as MemberExpression;
			if (current == null)
			{
				// A lambda typed to return object, reading a value-type property such as an int
				// Count, compiles its body as Convert(x.Count), so that wrapper is removed here.
				var unary = expr.Body as UnaryExpression;
				if (unary == null || unary.NodeType != ExpressionType.Convert)
					throw new ArgumentException("Property expression should be a member expression", "expr");

				current = unary.Operand as MemberExpression;
				if(current == null)
					throw new ArgumentException("Property expression should be a member expression", "expr");
			}

			while (current != null)
			{
				if (!(current.Member is PropertyInfo))
					throw new ArgumentException("Property expression can only access properties", "expr");

				// Members come out innermost last: for x => x.A.B this yields B first, then A.
				yield return (PropertyInfo)current.Member;

				var prev = current.Expression;
				current = current.Expression as MemberExpression;

				// The chain must end at the lambda parameter. For example, a static property has
				// no parameter as its target, so it is rejected here.
				if (current == null && !(prev is ParameterExpression))
					throw new ArgumentException("Property expression should start as a parameter expression", "expr");
			}
		}
	}
}
