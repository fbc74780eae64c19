/*
 * Looks up an instrument's beta as the RO_ISIN field of the risk service's VaR data. The date it
 * asks for is the nearest earlier date that is not a Russian holiday, taken from the info
 * service's calendar. GetBeta resolves that date first, then blocks on the risk call and converts
 * the field to a double.
 */
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.Risk;
using System;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Risk;

namespace CalriLin.DataProvider
{
    class BetaDataGetter
    {
        private readonly IInfoApi _infoApi;
        private readonly IRiskApi _riskApi;

        public BetaDataGetter(IInfoApi infoApi, IRiskApi riskApi)
        {
            _infoApi = infoApi;
            _riskApi = riskApi;
        }

        public double? GetBeta(string isin, DateTime date)
        {
            if (isin == null)
            {
                return null;
            }
            // Runs the async lookup on the thread pool and blocks on Result, so a failed holiday
            // request reaches the caller wrapped in an AggregateException.
            var tDayNearestRu = Task.Run(async () => await FindTDayNearestRu(date)).Result;
            var request = new VarDataRequest { id = isin, date = tDayNearestRu, fields = new[] { "RO_ISIN" }, modelId = 3 };
            return Convert.ToDouble(GetVarData(request)?.RO_ISIN);
        }

        private VarDataResponse GetVarData(VarDataRequest request)
        {
            return Task.Run(async () => (await _riskApi.VarDataAsync<VarDataResponse>(request)).Value).Result;
        }

        private async Task<DateTime> FindTDayNearestRu(DateTime date)
        {

            var holidaysResult    = await _infoApi.HolidaysAsync(
                new HolidaysRequest()
                {BeginDate = date.AddMonths(-1), EndDate = date, CountryId = InfoApi.RUSSIA_ID});
            if (holidaysResult.Fail)
            {
                throw new Exception("Ошибка получения календаря праздничных дней");
            }
            
            var holidays = holidaysResult.Value;
            // Steps back one day at a time over 31 days, matching the month of holidays fetched
            // above. If every one of those days is a holiday, the input date is returned.
            for (var i = 0; i < 31; i++)
            {
                var currentDay = date.AddDays(-i);
                if (!holidays.Any(v => v.event_date == currentDay))
                {
                    return currentDay;
                }
            }

            return date;
        }
    }
}
