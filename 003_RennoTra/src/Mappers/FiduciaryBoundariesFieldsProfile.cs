/*
 * Registers a name-matched map from fiduciary boundary records into the extended fiduciary
 * boundaries model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class FiduciaryBoundariesFieldsProfile : Profile
  {
    public FiduciaryBoundariesFieldsProfile()
    {
      CreateMap<FiduciaryBoundariesFields, FiduciaryBoundariesFieldsEx>();
    }
  }
}
