/*
 * Defines an AutoMapper profile that turns clearing-house market risk records into rates-table
 * rows: snake_case source fields are renamed, the numeric instrument id becomes a string code, and
 * both clearing-organisation name fields get the same fixed literal rather than source data.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    /// <summary>
    /// The map takes effect only once this profile is added to an AutoMapper configuration, which
    /// reads the CreateMap calls made in the constructor.
    /// </summary>
    internal class FondMarketRatesProfile : Profile
    {
        /// <summary>
        /// All map setup happens here because AutoMapper collects the profile's maps when it builds
        /// the profile during configuration.
        /// </summary>
        public FondMarketRatesProfile()
        {
            // Maps clearing-house risk fields onto the add-in's rates table; any destination
            // member not listed here is matched by name under AutoMapper's conventions.
            CreateMap<Efir.DataHub.Models.Models.Moex.NccMarketRiskFields, RennoTra.Models.FondMarketRatesTable>()
                .ForMember(dst => dst.SettlPrice, opt => opt.MapFrom(src => src.settl_price))
                .ForMember(dst => dst.BanShortSale, opt => opt.MapFrom(src => src.ban_short_sale))
                .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.fintoolid.ToString()))
                .ForMember(dst => dst.Range, opt => opt.MapFrom(src => src.range_id))
                .ForMember(dst => dst.Date, opt => opt.MapFrom(src => src.fix_date))
                .ForMember(dst => dst.IsCollateral, opt => opt.MapFrom(src => src.to_ensuring))
                .ForMember(dst => dst.RateDown, opt => opt.MapFrom(src => src.risk_fall_rate))
                .ForMember(dst => dst.RateUp, opt => opt.MapFrom(src => src.risk_grow_rate))
                .ForMember(dst => dst.NameKO, opt => opt.MapFrom(src => "НКЦ"))
                .ForMember(dst => dst.CollateralNameKO, opt => opt.MapFrom(src => "НКЦ"))
                .ForMember(dst => dst.PnltyRateMon, opt => opt.MapFrom(src => src.penalty_money))
                .ForMember(dst => dst.PnltyRateSec, opt => opt.MapFrom(src => src.penalty_sec))
                .ForMember(dst => dst.SPlowbound, opt => opt.MapFrom(src => src.lower_bound))
                .ForMember(dst => dst.SPupbound, opt => opt.MapFrom(src => src.upper_bound));
        }
    }
}
