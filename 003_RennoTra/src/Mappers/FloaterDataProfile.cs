/*
 * Registers name-matched maps from both floater data source types into the single bond floater
 * data model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class FloaterDataProfile : Profile
  {
    public FloaterDataProfile()
    {
      CreateMap<FloaterDataBases, BondFloaterData>();
      CreateMap<FloaterDataFields, BondFloaterData>();
    }
  }
}
