// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Caliburn.Micro
{
    public static class ExtensionMethods
    {
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
        }

        /// <summary>The member an expression such as <c>() => Name</c> reads.</summary>
        public static MemberInfo GetMemberInfo(this Expression expression)
        {
            var lambda = (LambdaExpression)expression;
            var body = lambda.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            return ((MemberExpression)body).Member;
        }
    }
}
