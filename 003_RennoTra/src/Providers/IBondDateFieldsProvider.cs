using Common.TableExtensions;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Интерфейс провайдера полей таблицы BondDateFields
    /// </summary>
    public interface IBondDateFieldsProvider
    {
        /// <summary>
        /// Найти список полей таблицы, загрузив их из json-файла таблицы
        /// </summary>
        /// <param name="language">язык</param>
        /// <returns>Список полей таблицы</returns>
        Task<ITableDefinition> GetTableAsync(string language);
    }
}
