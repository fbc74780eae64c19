/*
 * Registers a name-matched map from exchange tree records into the extended exchange tree model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class ExchangeTreeFieldsProfile : Profile
  {
    public ExchangeTreeFieldsProfile()
    {
      CreateMap<ExchangeTreeFields, ExchangeTreeFieldsEx>();
    }
  }
}
