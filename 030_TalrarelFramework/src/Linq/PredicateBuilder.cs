/*
 * Builds boolean predicate expression trees step by step. True or False gives a starting lambda,
 * and And and Or each return a new lambda over the left operand's parameter without changing
 * either input.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Talrarel.Framework.Linq
{
    public static class PredicateBuilder
    {
        /// <summary>
        /// Seed for an And chain, because true &amp;&amp; p evaluates as p; False is the matching
        /// seed for Or.
        /// </summary>
        public static Expression<Func<T, bool>> True<T>() { return f => true; }
        public static Expression<Func<T, bool>> False<T>() { return f => false; }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expression1,
            Expression<Func<T, bool>> expression2)
        {
            // Invoking expression2 with expression1's parameters binds both bodies to one
            // parameter, so the result is still a single-argument lambda.
            InvocationExpression invocationExpression = Expression.Invoke(expression2, expression1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(expression1.Body, invocationExpression), expression1.Parameters);
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expression1,
            Expression<Func<T, bool>> expression2)
        {
            InvocationExpression invocationExpression = Expression.Invoke(expression2, expression1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(expression1.Body, invocationExpression), expression1.Parameters);
        }
    }
}
