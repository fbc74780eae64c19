using System.Collections.Generic;

namespace Common
{
	/// <summary>
	/// Outcome of a data request.
	/// </summary>
	public interface IResult
	{
		// Элементы результата запроса
		IEnumerable<object> Items { get; }

		// Ошибка запроса
		string Error { get; }
		bool HasError { get; }
	}
}
