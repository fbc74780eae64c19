/*
 * Registers name-matched AutoMapper maps from chain records and from the base chain-link type into
 * the extended and nullable chain models.
 */
using RennoTra.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Mappers
{
  internal class CompanyGroupsChainsProfile : AutoMapper.Profile
  {
    public CompanyGroupsChainsProfile()
    {
      CreateMap<CompanyGroupsChains, CompanyGroupsChainsEx>();
      CreateMap<CompanyGroupChainLinkBase, CompanyGroupsChainsEx>();
      CreateMap<CompanyGroupChainLinkBase, CompanyGroupsChainsExNullable>();
    }
  }
}
