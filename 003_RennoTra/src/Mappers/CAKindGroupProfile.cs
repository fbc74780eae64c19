/*
 * Maps corporate-action kind groups (KindGroupsFields) to CAKindGroup with explicit bindings for
 * the snake_case source: code, name_rus and name_eng go to Code, NameRus and NameEng, and
 * order_group goes to Order.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.CorporateAction;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class CAKindGroupProfile : Profile
  {
    public CAKindGroupProfile()
    {
        CreateMap<KindGroupsFields, CAKindGroup>()
          .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.code))
          .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => src.name_rus))
          .ForMember(dst => dst.NameEng, opt => opt.MapFrom(src => src.name_eng))
          .ForMember(dst => dst.Order, opt => opt.MapFrom(src => src.order_group));
    }
  }
}
