using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Models.Dictionary;
using RennoTra.Models;
using EmitentCategoryFields = Efir.DataHub.Models.Models.Dictionary.EmitentCategoryFields;
using FintoolCategoryFields = Efir.DataHub.Models.Models.Dictionary.FintoolCategoryFields;

namespace DataHubAdapter
{
    /// <summary>
    ///     Интерфейс методов объекта Словари
    /// </summary>
    public interface IDictionaryApi
    {
        /// <summary>
        /// Получить коды товаров
        /// </summary>
        /// <returns>Коды товаров</returns>
        Task<IQueryResult<IEnumerable<CommodityCodeFields>>> GetCommodityCodesAsync();

        /// <summary>
        /// Получить коды стран
        /// </summary>
        /// <returns>Коды стран</returns>
        Task<IQueryResult<IEnumerable<CountriesFields>>> CountriesAsync();

        /// <summary>
        /// Получить пользовательский код
        /// </summary>
        /// <param name="userCode">Пользовательский код</param>
        /// <returns>Код товара</returns>
        CommodityCodeFields GetCommodityCode(string userCode);

        /// <summary>
        /// Выборка валют (с показателем ККВ)
        /// </summary>
        /// <param name="request">Запрос валют</param>
        /// <returns>Выборка валют</returns>
        Task<IQueryResult<IEnumerable<CurrenciesWithKkvFields>>> CurrenciesAsync(CurrenciesRequest request);

        /// <summary>
        /// Получить перечень справочника Литер рейтинга
        /// </summary>
        /// <param name="filter">Фильтр запроса</param>
        /// <returns>Перечень справочника Литер рейтинга</returns>
        Task<IQueryResult<IEnumerable<LiterListFields>>> LiterListAsync(string filter = null);

        /// <summary>
        /// Категории эмитента
        /// </summary>
        /// <returns>Категории эмитента</returns>
        Task<IQueryResult<IEnumerable<EmitentCategoryFields>>> EmitentCategoryAsync();

        /// <summary>
        /// Категории инструмента
        /// </summary>
        /// <returns>Категории инструмента</returns>
        Task<IQueryResult<IEnumerable<FintoolCategoryFields>>> FintoolCategoryAsync();

        /// <summary>
        /// Типы категорий эмитентов 
        /// </summary>
        /// <returns>Типы категорий эмитентов </returns>
        Task<IQueryResult<IEnumerable<EmitentTypeCategoryFields>>> EmitentTypeCategoryAsync();

        /// <summary>
        /// Типы категорий инструментов
        /// </summary>
        /// <returns>Типы категорий инструментов</returns>
        Task<IQueryResult<IEnumerable<FintoolTypeCategoryFields>>> FintoolTypeCategoryAsync();
    }
}
