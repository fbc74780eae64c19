/*
 * Registers a convention-based AutoMapper map that copies CalculateBondFields into
 * CalculateBondFieldsEx by member name.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class CalculateBondFieldsProfile : Profile
  {
    public CalculateBondFieldsProfile()
    {
        CreateMap<CalculateBondFields, CalculateBondFieldsEx>();
    }
  }
}
