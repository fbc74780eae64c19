/*
 * Registers maps for emitent, fintool, country, currency and index data. Reduced service records
 * become the extended Ex types, and the Ex cache types become find results.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Indicator;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class CachesProfile : Profile
  {
    public CachesProfile()
    {
      CreateMap<EmitentsFieldsReduced, EmitentsCacheFieldsEx>();
      CreateMap<EmitentsCacheFieldsEx, EmitentsCacheFindResult>();

      CreateMap<FintoolFieldsReduced, SelectFintoolCacheFieldsEx>();
      // This reverse map, together with the map above it, gives a round trip between the reduced
      // and the cached fintool types.
      CreateMap<SelectFintoolCacheFieldsEx, FintoolFieldsReduced>();
      CreateMap<SelectFintoolCacheFieldsEx, SelectFintoolCacheFindResult>();

      CreateMap<CountriesFields, CountriesFieldsEx>();
      CreateMap<CurrenciesWithKkvFields, CurrenciesFieldsEx>();
      CreateMap<ListFields, IndexesFieldsEx>();
    }
  }
}
