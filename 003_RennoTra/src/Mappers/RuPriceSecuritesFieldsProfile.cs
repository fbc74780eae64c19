/*
 * Registers a map from the RUPrice security fields to their extended type, relying on matching
 * member names.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.RUPrice;
using RennoTra.Models;

namespace RennoTra.Mappers;

internal class RuPriceSecuritesFieldsProfile : Profile
{
  public RuPriceSecuritesFieldsProfile()
  {
    CreateMap<SecuritiesFields, RUPriceSecuritiesFieldsEx>();
  }
}
