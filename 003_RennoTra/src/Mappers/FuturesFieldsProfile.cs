/*
 * Registers AutoMapper maps that turn futures rows into an extended form and that form into a
 * retyped one.
 */
using AutoMapper;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Mappers
{
    internal class FuturesFieldsProfile : Profile
    {
        public FuturesFieldsProfile()
        {
            // Both currency fields pass through CurrencyResolver with their int? source values;
            // other members map by matching names.
            CreateMap<FuturesFieldsEx, FuturesFieldsRetyped>()
                .ForMember(dst => dst.ba_currency, opt => opt.MapFrom<CurrencyResolver, int?>(src => src.ba_currency))
                .ForMember(dst => dst.ba_trade_currency, opt => opt.MapFrom<CurrencyResolver, int?>(src => src.ba_trade_currency));

            CreateMap<FuturesFields, FuturesFieldsEx>();
        }
    }
}
