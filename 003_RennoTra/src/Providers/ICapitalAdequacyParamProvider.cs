using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using DataHubAdapter;
using System;

namespace RennoTra.Providers
{
    /// <summary>
    /// Класс получения данных
    /// </summary>
    public interface ICapitalAdequacyParamProvider
    {
        /// <summary>
        /// Параметры для расчета экономич требования по кредиту
        /// </summary>
        /// <param name="isin">Идентификатор ISIN</param>
        /// <param name="date">Дата данных</param>
        /// <param name="useFrozenDates">Использовать замороженные даты данных</param>
        /// <param name="editions">Edition (Ru, Big3)</param>
        /// <param name="positionOpenDate">Опциональный параметр: Дата открытия расчетной прогнозной позиция по позиции по кредиту</param>
        /// <returns>Параметры для расчета экономич требования по кредиту</returns>
        CapitalAdequacyResponse GetCapitalAdequacy(string isin, DateTime date, bool useFrozenDates, Editions editions, DateTime? positionOpenDate);

        /// <summary>
        /// Параметры для расчета экономич требования по кредиту
        /// </summary>
        CapitalAdequacyResponse GetCapitalAdequacy(CapitalAdequacyParamsRequest request);
    }
}
