/*
 * Maps corporate-action kinds (KindsFields) to CAKind with explicit bindings, because the source
 * names are lower-case or snake_case: code, name_rus, name_eng, group and order become Code,
 * NameRus, NameEng, Group and Order.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.CorporateAction;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class CAKindProfile : Profile
  {
    public CAKindProfile()
    {
        CreateMap<KindsFields, CAKind>()
          .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.code))
          .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => src.name_rus))
          .ForMember(dst => dst.NameEng, opt => opt.MapFrom(src => src.name_eng))
          .ForMember(dst => dst.Group, opt => opt.MapFrom(src => src.group))
          .ForMember(dst => dst.Order, opt => opt.MapFrom(src => src.order));
    }
  }
}
