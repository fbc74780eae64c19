/*
 * Flattens a company group relation, which holds nested parent and child company records, into a
 * flat model with one prefixed property per identifier. For example, parent.inn becomes parent_inn
 * and child.ogrn becomes child_ogrn.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Affiliates;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class CompanyGroupRelationsFieldsProfile : Profile
  {
    public CompanyGroupRelationsFieldsProfile()
    {
      // Each nested member has its own expression-based MapFrom rule, so a null parent or child
      // gives null members instead of an exception.
      CreateMap<CompanyGroupRelationsFields, CompanyGroupRelationsFieldsFlat>()
        .ForMember(dst => dst.parent_sparkId, opt => opt.MapFrom(src => src.parent.sparkId))
        .ForMember(dst => dst.parent_inn, opt => opt.MapFrom(src => src.parent.inn))
        .ForMember(dst => dst.parent_ogrn, opt => opt.MapFrom(src => src.parent.ogrn))
        .ForMember(dst => dst.parent_fininstId, opt => opt.MapFrom(src => src.parent.fininstId))
        .ForMember(dst => dst.parent_short_name, opt => opt.MapFrom(src => src.parent.short_name))
        .ForMember(dst => dst.child_sparkId, opt => opt.MapFrom(src => src.child.sparkId))
        .ForMember(dst => dst.child_inn, opt => opt.MapFrom(src => src.child.inn))
        .ForMember(dst => dst.child_ogrn, opt => opt.MapFrom(src => src.child.ogrn))
        .ForMember(dst => dst.child_fininstId, opt => opt.MapFrom(src => src.child.fininstId))
        .ForMember(dst => dst.child_short_name, opt => opt.MapFrom(src => src.child.short_name))
        ;
    }
  }
}
