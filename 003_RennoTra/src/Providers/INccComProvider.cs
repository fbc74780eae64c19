/*
 * Declares asynchronous percent risk reads for one TypedId over a required start and end date, in
 * currency and fond variants that both return NccPercentRiskFields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Providers
{
    public interface INccComProvider
    {
        Task<IEnumerable<NccPercentRiskFields>> GetPercentRiskCurrencyAsync(TypedId code, DateTime startDate, DateTime endDate);
        Task<IEnumerable<NccPercentRiskFields>> GetPercentRiskFondAsync(TypedId code, DateTime startDate, DateTime endDate);
    }
}
