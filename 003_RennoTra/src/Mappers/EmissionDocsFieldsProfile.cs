/*
 * Registers a name-matched map from extended emission document records into the further-extended
 * emission document model.
 */
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Models.SheetFunctions;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class EmissionDocsFieldsProfile : AutoMapper.Profile
  {
    public EmissionDocsFieldsProfile()
    {
      CreateMap<EmissionDocsFieldsEx, EmissionDocsFieldsHyperEx>();
    }
  }
}
