/*
 * Registers a name-matched map from instrument conversion records into the extended conversion
 * model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class FintoolConvertationFieldsProfile : Profile
  {
    public FintoolConvertationFieldsProfile()
    {
      CreateMap<FintoolConvertationFields, FintoolConvertationFieldsEx>();
    }
  }
}
