/*
 * Registers a name-matched map from currency records that carry extra fields into the extended
 * currency model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class CurrenciesFieldsProfile : Profile
  {
    public CurrenciesFieldsProfile()
    {
      CreateMap<CurrenciesWithKkvFields, CurrenciesFieldsEx>();
    }
  }
}
