/*
 * Immutable result holding either items or an error message, also exposed untyped through IResult;
 * the factories demand non-null items or a non-empty error, while the constructor accepts any
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
	public class Result<T> : IResult where T : class
	{
		private readonly IEnumerable<T> _items;
		private readonly string _error;
		public IEnumerable<T> Items => _items;
		public string Error => _error;
		public bool HasError => !Error.IsNone();

		/// <summary>
		/// Cast is lazy; null items stay null.
		/// </summary>
		IEnumerable<object> IResult.Items => _items?.Cast<object>();

		public Result( IEnumerable<T> items, string error )
		{
			_items = items;
			_error = error;
		}

		public static Result<T> FromEnumerable( IEnumerable<T> items ) 
			=> new Result<T>(items ?? throw new ArgumentNullException( "items" ), null);

		public static Result<T> FromError( string error )
			=> string.IsNullOrEmpty( error )
				? throw new ArgumentException( "'error' cannot be null or empty", nameof(error) )
				: new Result<T>( Enumerable.Empty<T>(), error );

		public static Result<T> Empty()
			=> Result<T>.FromEnumerable(Enumerable.Empty<T>());
	}
}
