/*
 * Defines one AutoMapper map from a price-center column record to PriceCenterHistoryField, pairing
 * each snake_case source field with its destination property, including both the Russian and the
 * English names.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.RUPrice;
using RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class HistoryColumnsFieldsProfile : Profile
    {
        public HistoryColumnsFieldsProfile()
        {
            // Ten members are set explicitly, and some names differ beyond casing (CommentRus
            // reads field_remark, Order reads sort_order), so a renamed source field must be
            // updated here.
            CreateMap<HistoryColumnsFields, PriceCenterHistoryField>()
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(dst => dst.IdGroup, opt => opt.MapFrom(src => src.id_group))
                .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.codename))
                .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => src.shortname_rus))
                .ForMember(dst => dst.FullNameRus, opt => opt.MapFrom(src => src.fullname_rus))
                .ForMember(dst => dst.ShortNameNRD, opt => opt.MapFrom(src => src.shortname_nrd))
                .ForMember(dst => dst.CommentRus, opt => opt.MapFrom(src => src.field_remark))
                .ForMember(dst => dst.Order, opt => opt.MapFrom(src => src.sort_order))
                .ForMember(dst => dst.NameEng, opt => opt.MapFrom(src => src.shortname_eng))
                .ForMember(dst => dst.FullNameEng, opt => opt.MapFrom(src => src.fullname_eng));
        }
    }
}
