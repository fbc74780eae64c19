/*
 * Registers two name-matched maps from cached issuer records into the extended issuer model and
 * the short issuer info model.
 */
using Efir.DataHub.Models.Models.Info;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class EmitentsFieldsProfile : AutoMapper.Profile
  {
    public EmitentsFieldsProfile()
    {
      CreateMap<EmitentsCacheFieldsEx, EmitentsFieldsEx>();

      CreateMap<EmitentsCacheFieldsEx, EmitentShortInfoFieldsEx>();
    }
  }
}
