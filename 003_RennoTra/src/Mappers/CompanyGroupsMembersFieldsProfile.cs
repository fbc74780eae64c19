/*
 * Registers three name-matched maps from one universal group-member record into the extended
 * member model, the inclusion-based group model and the plain member model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class CompanyGroupsMembersFieldsProfile : Profile
  {
    public CompanyGroupsMembersFieldsProfile()
    {
      CreateMap<UniversalCompanyGroupsMembersFields, UniversalCompanyGroupsMembersFieldsEx>();
      CreateMap<UniversalCompanyGroupsMembersFields, CompanyGroupsByInclusionsFieldsEx>();
      CreateMap<UniversalCompanyGroupsMembersFields, CompanyGroupsMembersFields>();
    }
  }
}
