using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
	/// <summary>
	/// Интерфейс для Elrolor поля
	/// </summary>
	public interface IElrolorFieldsProvider
	{
		/// <summary>
		/// Метод получения словаря "Код поля":"Имя поля" для всех полей
		/// </summary>
		Task<IEnumerable<FieldsFieldsEx>> GetFieldsAsync();

		/// <summary>
		/// Все поля ELROLOR
		/// </summary>
		Task<IEnumerable<FieldsFieldsEx>> EfirFields { get; }

		/// <summary>
		/// Метод получения кодов всех полей
		/// </summary>
		Task<IEnumerable<string>> FieldsCodes();
	}
}
