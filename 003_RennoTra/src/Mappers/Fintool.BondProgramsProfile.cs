/*
 * Registers a convention-based map from bond ProgramsFields to BondProgramsEx that copies members
 * with matching names.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Bond;

#nullable disable

namespace RennoTra.Mappers
{
  internal class BondProgramsProfile : Profile
  {
    public BondProgramsProfile()
    {
      CreateMap<ProgramsFields, BondProgramsEx>();
    }
  }
}
