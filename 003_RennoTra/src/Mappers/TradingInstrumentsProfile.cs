/*
 * Defines AutoMapper maps that bring futures, options, fintool-cache and instrument rows into one
 * shared TradingInstrumentsFields shape, then turn that shape into a derivative check result.
 * Members with matching names are copied by convention; each ForMember call links a target member
 * to a differently named source.
 */
using AutoMapper;
using RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class TradingInstrumentsProfile : Profile
    {
        public TradingInstrumentsProfile()
        {
            CreateMap<FuturesFieldsEx, TradingInstrumentsFields>();

            // Options carry their ISS id and expiration date under their own names, so both are
            // pointed at the shared fields.
            CreateMap<OptionsFieldsEx, TradingInstrumentsFields>()
                .ForMember(dst => dst.id_iss, opt => opt.MapFrom(src => src.id_options))
                .ForMember(dst => dst.expiration_date, opt => opt.MapFrom(src => src.end_option_exp));

            CreateMap<SelectFintoolCacheFieldsEx, TradingInstrumentsFields>()
                .ForMember(dst => dst.short_name, opt => opt.MapFrom(src => src.moex_name));

            CreateMap<InstrumentsFieldsEx, TradingInstrumentsFields>()
                .ForMember(dst => dst.secid, opt => opt.MapFrom(src => src.seccode))
                .ForMember(dst => dst.boardid, opt => opt.MapFrom(src => src.board))
                .ForMember(dst => dst.short_name, opt => opt.MapFrom(src => src.shortname_rus))
                .ForMember(dst => dst.lot_size, opt => opt.MapFrom(src => src.lotsize))
                .ForMember(dst => dst.instrument_type, opt => opt.MapFrom(src => src.tool_name));

            // IsValid is true exactly when id_iss has a value; Comment takes RequestedCodeError
            // when it is set and falls back to instrument_type, so an error text hides the type.
            CreateMap<TradingInstrumentsFields, CheckObjectResultDerivative>()
                .ForMember(dst => dst.IdIss, opt => opt.MapFrom(src => src.id_iss))
                .ForMember(dst => dst.IsValid, opt => opt.MapFrom(src => src.id_iss.HasValue))
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.RequestedCode))
                .ForMember(dst => dst.Type, opt => opt.MapFrom(src => src.RequestedType))
                .ForMember(dst => dst.SecId, opt => opt.MapFrom(src => src.secid))
                .ForMember(dst => dst.Comment, opt => opt.MapFrom(src => src.RequestedCodeError ?? src.instrument_type))
                .ForMember(dst => dst.ExpirationDate, opt => opt.MapFrom(src => src.expiration_date));
        }
    }
}
