/*
 * Currency cache that turns an ISO code, a name or a numeric id into a currency code, with an
 * optional date. It also lists the currencies for a date.
 */
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;

namespace DataHubAdapter
{
    public interface ICurrenciesCache : ITypedCache<CurrenciesFieldsEx>
    {
        string GetCodeByIsoCode(short? isoCode, DateTime? dt = null);
        string GetCodeByName(string currencyName, DateTime? dt = null);
        string GetCodeById(int? id);
        IEnumerable<CurrenciesFieldsEx> GetCurrenciesOnDate(TypedId[] codes = null, DateTime? date = null, bool addKKV = true);
    }
}
