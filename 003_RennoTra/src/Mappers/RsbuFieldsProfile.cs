/*
 * Maps RSBU rows to column descriptors: ID_ROW becomes Code, and both names get YEAR_TYPE appended
 * in brackets, so "Revenue" with YEAR_TYPE 2 yields "Revenue (2)".
 */
using AutoMapper;
using RennoTra.Models;

namespace RennoTra.Mappers;

internal class RsbuFieldsProfile : Profile
{
  public RsbuFieldsProfile()
  {
    CreateMap<RsbuFields, RsbuColumns>()
      .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.ID_ROW))
      .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => $"{src.DESCRIPTION_ROW} ({src.YEAR_TYPE})"))
      .ForMember(dst => dst.NameEng, opt => opt.MapFrom(src => $"{src.DESCRIPTION_ENG} ({src.YEAR_TYPE})"))
      .ForMember(dst => dst.YEAR_TYPE, opt => opt.MapFrom(src => src.YEAR_TYPE));
  }
}
