using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
	/// <summary>
	/// Провайдер для работы со справочниками
	/// </summary>
	public interface IDictionaryComProvider
	{
		/// <summary>
		/// Получить список литер
		/// </summary>
		Task<IEnumerable<LiterListFields>> GetLiterListAsync();


		/// <summary>
		/// Получить категории эмитента
		/// </summary>
		Task<IEnumerable<EmitentCategoryFields>> GetEmitentCategoryAsync();

		/// <summary>
		/// Получить категории фин инструментов
		/// </summary>
		Task<IEnumerable<FintoolCategoryFields>> GetFintoolCategoryAsync();

		/// <summary>
		/// Получить категории типов эмитентов
		/// </summary>
		Task<IEnumerable<EmitentTypeCategoryFields>> GetEmitentTypeCategoryAsync();

		/// <summary>
		/// Получить категории типов фин инструментов
		/// </summary>
		Task<IEnumerable<FintoolTypeCategoryFields>> GetFintoolTypeCategoryAsync();
	}
}
