/*
 * Turns company, instrument and DfaCommonDataFieldsEx lookup results into check-object results.
 * All three maps follow one pattern: the requested code and type become Id and Type, and FoundType
 * is copied. Comment takes the lookup's error text when there is one, and the source's
 * GetDescription() text otherwise.
 */
using AutoMapper;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class CheckObjectResultProfile : Profile
  {
    public CheckObjectResultProfile()
    {
      // RequestedCodeError takes priority over GetDescription() whenever it is non-null, so even
      // an empty error string becomes the comment.
      CreateMap<EmitentsCacheFindResult, CheckObjectResultCompany>()
        .ForMember(dst => dst.Id, options => options.MapFrom(src => src.RequestedCode))
        .ForMember(dst => dst.Type, options => options.MapFrom(src => src.RequestedType))
        .ForMember(dst => dst.FoundType, options => options.MapFrom(src => src.FoundType))
        .ForMember(dst => dst.Comment, options => options.MapFrom(src => src.RequestedCodeError ?? src.GetDescription()));

      CreateMap<SelectFintoolCacheFindResult, CheckObjectResultInstrument>()
        .ForMember(dst => dst.Id, options => options.MapFrom(src => src.RequestedCode))
        .ForMember(dst => dst.Type, options => options.MapFrom(src => src.RequestedType))
        .ForMember(dst => dst.FoundType, options => options.MapFrom(src => src.FoundType))
        .ForMember(dst => dst.Comment, options => options.MapFrom(src => src.RequestedCodeError ?? src.GetDescription()));


      // DFA records map to the same CheckObjectResultInstrument type as fintool results, so both
      // lookups produce one output shape.
      CreateMap<DfaCommonDataFieldsEx, CheckObjectResultInstrument>()
        .ForMember(dst => dst.Id, options => options.MapFrom(src => src.RequestedCode))
        .ForMember(dst => dst.Type, options => options.MapFrom(src => src.RequestedType))
        .ForMember(dst => dst.FoundType, options => options.MapFrom(src => src.FoundType))
        .ForMember(dst => dst.Comment, options => options.MapFrom(src => src.RequestedCodeError ?? src.GetDescription()));
    }
  }
}
