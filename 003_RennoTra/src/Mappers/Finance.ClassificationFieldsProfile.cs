/*
 * Copies the shared CommonClassificationFields shape into both the emitent and the fintool
 * classification types by matching names.
 */
using AutoMapper;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class ClassificationFieldsProfile : Profile
  {
    public ClassificationFieldsProfile()
    {
      CreateMap<CommonClassificationFields, EmitentClassFields>();
      CreateMap<CommonClassificationFields, FintoolClassFields>();
    }
  }
}
