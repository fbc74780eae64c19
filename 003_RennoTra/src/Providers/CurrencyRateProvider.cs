/*
 * Looks up currency conversion rates through an archive API, either a single rate for a date or a
 * daily history over a date range. Both public methods return null for a null, empty or "#ERROR"
 * currency code, and return 1.0 when both codes are the same. A single rate comes from a direct
 * rate request. For a history, the code first asks the instruments provider for an instrument on a
 * fixed exchange whose name starts with "FROM/TO", then requests official daily bars for that
 * instrument's id.
 */
using DataHubAdapter;
using RennoTra.Log;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public class CurrencyRateProvider : ICurrencyRateProvider
    {
        private const int MOEX_BOARD_ID = 33;

        private readonly ITradingInstrumentsProvider _instrumentsProvider;

        private readonly IAddInLogger _log;
        private readonly IArchiveApi _archiveApi;

        public CurrencyRateProvider(
            IAddInLogger log,
            IArchiveApi archiveApi,
            ITradingInstrumentsProvider instrumentsProvider)
        {
            _log = log;
            _archiveApi = archiveApi;
            _instrumentsProvider = instrumentsProvider;
        }

        public async Task<double?> GetCurrencyRateAsync(string currencyFrom, string currencyTo, DateTime date)
        {
            // Returning null instead of a rate lets callers tell bad input apart from a real rate.
            if (!IsValid(currencyFrom) || !IsValid(currencyTo)) return null;

            // The comparison ignores case, so "usd" and "USD" give 1.0 without any API call.
            if (string.Equals(currencyFrom, currencyTo, StringComparison.InvariantCultureIgnoreCase)) return 1.0;

            return await GetCurrencyRate_DataHub(currencyFrom, currencyTo, date);
        }

        private static bool IsValid(string currency)
        {
            return !string.IsNullOrEmpty(currency) && currency != "#ERROR";
        }

        public async Task<IEnumerable<(DateTime date, double rate)>> GetCurrencyRatesHistoryAsync(string currencyFrom, string currencyTo, DateTime dateFrom, DateTime dateTo)
        {
            if (!IsValid(currencyFrom) || !IsValid(currencyTo)) return null;
            if (currencyFrom.EqualsInvariant(currencyTo))
            {
                //если валюта котировки и валюта, в которой эта котировка запрашивается равны,
                //возвращаем просто 1.0 для всех дат запрошенного периода
                IEnumerable<(DateTime date, double rate)> Empty()
                {
                    // Both ends are included, so a range from day 1 to day 3 yields three pairs,
                    // and a dateFrom later than dateTo yields nothing.
                    for (var date = dateFrom; date <= dateTo; date = date.AddDays(1))
                        yield return (date, 1.0);
                }
                return Empty();
            }

            var key = currencyFrom + "/" + currencyTo;
            // Single quotes are doubled so the key can't end the SQL-style string literal early.
            // The trailing % matches any name that starts with the key, and only the first match
            // is used.
            var tradingInstrumentsFields = (await _instrumentsProvider.GetInstrumentsAsync(
                $"exch={MOEX_BOARD_ID} AND name LIKE '{key.Replace("'", "''")}%'"))?.FirstOrDefault();
            // Null comes back both when the provider returns null and when it finds no instrument.
            if (tradingInstrumentsFields == null) return null;

            var history = await _archiveApi.HistoryAsync(new HistoryRequestEx
            {
                issId = tradingInstrumentsFields.id,
                dateFrom = dateFrom,
                dateTo = dateTo,
                step = "1D",
                official = true
            });
            if (history.Unsuccessful(_log, nameof(GetCurrencyRatesHistoryAsync))) return null;
            // Bars that lack either a time or a last price are dropped, and the query is evaluated
            // lazily.
            return history.Value
                .Where(h => h.time.HasValue && h.last.HasValue)
                .Select(h => (h.time.Value, Convert.ToDouble(h.last.Value)));
        }

        private async Task<double?> GetCurrencyRate_DataHub(string from, string to, DateTime date)
        {
            var response = await _archiveApi.CurrencyRateAsync(new Efir.DataHub.Models.Requests.V2.Archive.CurrencyRateRequest
            {
                from = from,
                to = to,
                date = date
            });
            // Null is returned in three cases: a failed response, an error reported in the
            // payload, and a missing rate. The last two are logged here.
            if (response.Unsuccessful(_log, nameof(GetCurrencyRate_DataHub))) return null;
            if (!response.Value.Error.IsNone())
            {
                _log.Error($"Ошибка при получении курса валюты {from}/{to}: {response.Value.Error}");
                return null;
            }

            if (!response.Value.Rate.HasValue)
            {
                _log.Error($"Отсутствует курс валют {from}/{to} на дату {date}");
                return null;
            }
            
            return (double)response.Value.Rate.Value;
        }
    }
}
