using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models;
using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Nominal in the currency of the nominal. marketRiskEdition is passed through on every call.
    /// </summary>
    public interface INominalCurrencyProvider
    {
        /// <summary>
        /// Возвращает номинал бумаги в валюте номинала 
        /// </summary>
        /// <param name="instrumentCode">HubId инструмента</param>
        /// <param name="date">Дата сверки</param>
        Task<NominalCurrencyResponseEx> GetNominalCurrencyAsync(TypedId instrumentCode, DateTime? date, string marketRiskEdition);

        /// <summary>
        /// Возвращает номинал бумаги в валюте номинала в формате API
        /// </summary>
        /// <param name="instrumentIds">HubId инструментов</param>
        /// <param name="date">Дата сверки</param>
        Task<IEnumerable<NominalCurrencyResponseEx>> GetNominalCurrenciesAsync(TypedId[] instrumentIds, DateTime? date, string marketRiskEdition);
    }
}
