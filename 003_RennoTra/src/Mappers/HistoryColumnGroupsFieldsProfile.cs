/*
 * Defines one AutoMapper map from a price-center column group record to PriceCenterHistoryGroup,
 * pairing each snake_case source field with its destination property.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.RUPrice;
using RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class HistoryColumnGroupsFieldsProfile : Profile
    {
        public HistoryColumnGroupsFieldsProfile()
        {
            // Five members are set explicitly; any other destination member falls back to
            // AutoMapper's name matching.
            CreateMap<HistoryColumnGroupsFields, PriceCenterHistoryGroup>()
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.codename))
                .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => src.shortname_rus))
                .ForMember(dst => dst.FullNameRus, opt => opt.MapFrom(src => src.fullname_rus))
                .ForMember(dst => dst.Order, opt => opt.MapFrom(src => src.sort_order));
        }
    }
}
