/*
 * Builds one OrgRole view from two organisation-role sources with different naming. The Info model
 * uses lowercase snake_case names and the Dfa model uses PascalCase names, so each map lists its
 * renames by hand.
 */
using AutoMapper;
using Efir.DataHub.Models;

namespace RennoTra.Mappers
{
    class OrgRoleProfile : Profile
    {
        public OrgRoleProfile()
        {
            // The numeric bond, shar, depo and fund flags become a text mark: any value above zero
            // gives "X", and zero or a negative value gives an empty string. For example, a role
            // with bond = 1 and fund = 0 shows X under Bond and nothing under Fund.
            CreateMap<Efir.DataHub.Models.Models.Info.ListOrgRolesFields, Models.OrgRole>()
                .ForMember(dst => dst.RoleId, opt => opt.MapFrom(src => src.id))
                .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.code))
                .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => src.shortname_rus))
                .ForMember(dst => dst.FullNameRus, opt => opt.MapFrom(src => src.fullname_rus))
                .ForMember(dst => dst.NameEng, opt => opt.MapFrom(src => src.shortname_eng))
                .ForMember(dst => dst.FullNameEng, opt => opt.MapFrom(src => src.fullname_eng))
                .ForMember(dst => dst.Bond, opt => opt.MapFrom(src => src.bond > 0 ? "X" : string.Empty))
                .ForMember(dst => dst.Share, opt => opt.MapFrom(src => src.shar > 0 ? "X" : string.Empty))
                .ForMember(dst => dst.Depo, opt => opt.MapFrom(src => src.depo > 0 ? "X" : string.Empty))
                .ForMember(dst => dst.Fund, opt => opt.MapFrom(src => src.fund > 0 ? "X" : string.Empty));

            // Every Dfa role is marked X in the Dfa column. This map has no rule of its own for
            // FullNameEng, Bond, Share, Depo or Fund.
            CreateMap<Efir.DataHub.Models.Models.Dfa.ListOrgRolesFields, Models.OrgRole>()
                .ForMember(dst => dst.RoleId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => src.ShortNameRus))
                .ForMember(dst => dst.FullNameRus, opt => opt.MapFrom(src => src.FullNameRus))
                .ForMember(dst => dst.NameEng, opt => opt.MapFrom(src => src.ShortNameEng))
                .ForMember(dst => dst.Dfa, opt => opt.MapFrom(src => "X"));
        }
    }
}
