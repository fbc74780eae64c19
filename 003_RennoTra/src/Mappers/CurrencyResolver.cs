/*
 * Resolves the currency id of a futures record to a currency code through an injected currencies
 * cache, acting as an AutoMapper member resolver for the retyped futures model.
 */
using AutoMapper;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  public class CurrencyResolver : IMemberValueResolver<FuturesFields, FuturesFieldsRetyped, int?, string>
  {
    private readonly ICurrenciesCache _currenciesCache;

    public CurrencyResolver(ICurrenciesCache currencyCache)
    {
      _currenciesCache = currencyCache;
    }

    /// <summary>
    /// Returns null when no cache was supplied; otherwise the cache lookup for the id, which may be
    /// null, gives the result.
    /// </summary>
    public string Resolve(FuturesFields source, FuturesFieldsRetyped destination, int? id, string destMember, ResolutionContext context)
    {
      return _currenciesCache?.GetCodeById(id);
    }
  }
}
