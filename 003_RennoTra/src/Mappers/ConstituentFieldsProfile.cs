/*
 * Registers name-matched maps from one constituent record into the extended model, the model with
 * status and the command model.
 */
using Efir.DataHub.Models.Models.Indicator;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class ConstituentFieldsProfile : AutoMapper.Profile
  {
    public ConstituentFieldsProfile()
    {
      CreateMap<ConstituentFields, ConstituentFieldsEx>();
      CreateMap<ConstituentFields, ConstituentFieldsWithStatus>();
      CreateMap<ConstituentFields, ConstituentFieldsCommandEx>();
    }
  }
}
