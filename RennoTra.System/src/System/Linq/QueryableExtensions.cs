/*
 * Adds a sort to an IQueryable by a property named at run time. The property is looked up by name,
 * and a lambda expression tree selecting it is built. A Queryable.OrderBy or OrderByDescending
 * call is then handed to the source's provider as a new query. An unknown name returns the source
 * unsorted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace System.Linq
{
    public static class QueryableExtensions
    {
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, string sortProperty, ListSortDirection sortOrder)
        {
            Type type = typeof(T);
            var prop = SystemExtensions.GetPropertiesDict(type).GetValueOrDefault(sortProperty);
            if (prop == null)
                return source;
            var parameter = Expression.Parameter(type, "p");
            var property = Expression.MakeMemberAccess(parameter, prop);
            var orderByExpression = Expression.Lambda(property, parameter);
            var types = new Type[2] { type, prop.PropertyType };
            string methodName = sortOrder == ListSortDirection.Ascending ? "OrderBy" : "OrderByDescending";
            // For example, "Name" of type string with Descending builds
            // Queryable.OrderByDescending<T, string>(source, p => p.Name); Quote keeps the lambda
            // as a tree for the provider.
            var resultExpression = Expression.Call(typeof(Queryable), methodName, types, source.Expression, Expression.Quote(orderByExpression));
            return source.Provider.CreateQuery<T>(resultExpression);
        }


        public static IQueryable<object> OrderByObject(this IQueryable<object> source, string sortProperty, ListSortDirection sortOrder)
        {
            // Passing true enumerates the source and takes the runtime type of the first non-null
            // element, so properties of derived types can be sorted on.
            Type type = source.GetElementType(true);
            if (type == null)
                return source;
            var prop = SystemExtensions.GetPropertiesDict(type).GetValueOrDefault(sortProperty);
            if (prop == null)
                return source;
            var parameter = Expression.Parameter(type, "p");
            var property = Expression.MakeMemberAccess(parameter, prop);
            var orderByExpression = Expression.Lambda(property, parameter);
            // The lambda's parameter is the concrete type while the source expression yields
            // object, so the sequence is cast first.
            var cast = Expression.Call(typeof(Queryable), "Cast", new Type[] { type }, source.Expression);
            var types = new Type[2] { type, orderByExpression.ReturnType };
            string methodName = sortOrder == ListSortDirection.Ascending ? "OrderBy" : "OrderByDescending";
            var resultExpression = Expression.Call(typeof(Queryable), methodName, types, cast, Expression.Quote(orderByExpression));
            return source.Provider.CreateQuery(resultExpression).Cast<object>();
        }
    }
}
