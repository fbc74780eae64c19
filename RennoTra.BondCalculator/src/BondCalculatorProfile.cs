/*
 * Registers AutoMapper conversions from cached instrument records and payment-calendar rows into
 * calculator DTOs, and from a BondCalculation result into a CalculatedBond row. The
 * BondCalculation map renames each result member explicitly and scales the yield members by 100.
 * Every other pair relies on AutoMapper's same-name matching.
 */
#region

using AutoMapper;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Models;
using BridaZo.BondCalculator.Models;

#endregion

namespace RennoTra.BondCalculator
{
  internal class BondCalculatorProfile : Profile
  {
    public BondCalculatorProfile()
    {
      // No members are configured here, so only properties whose names match on both types are
      // copied.
      CreateMap<SelectFintoolCacheFields, FintoolDto>();
      // The instruments cache hands its records out as SelectFintoolCacheFieldsEx.
      CreateMap<SelectFintoolCacheFieldsEx, FintoolDto>();
      CreateMap<Efir.DataHub.Models.Models.Bond.TimeTableFields, TimeTableFieldsDto>();
      // Only the five yield members are multiplied by 100; for example, a Yield of 0.0725 becomes
      // 7.25. Durations, convexities, prices, face values and spreads are copied unchanged.
      // Destination members not named here still fall back to name matching.
      CreateMap<BondCalculation, CalculatedBond>()
        .ForMember(dst => dst.DatEvent, opt => opt.MapFrom(src => src.EventDate))
        .ForMember(dst => dst.TypEvent, opt => opt.MapFrom(src => src.EventType))
        .ForMember(dst => dst.Yield, opt => opt.MapFrom(src => src.Yield * 100))
        .ForMember(dst => dst.Y_Curr, opt => opt.MapFrom(src => src.CurrentYield * 100))
        .ForMember(dst => dst.Y_Nom, opt => opt.MapFrom(src => src.NominalYield * 100))
        .ForMember(dst => dst.Y_Smpl, opt => opt.MapFrom(src => src.SimpleYield * 100))
        .ForMember(dst => dst.Y_In, opt => opt.MapFrom(src => src.InvariantYield * 100))
        .ForMember(dst => dst.Dur, opt => opt.MapFrom(src => src.Duration))
        .ForMember(dst => dst.Dur_eff, opt => opt.MapFrom(src => src.EffectiveDuration))
        .ForMember(dst => dst.Dur_mod, opt => opt.MapFrom(src => src.ModifiedDuration))
        .ForMember(dst => dst.Dur_modg, opt => opt.MapFrom(src => src.ModifiedDurationGCurve))
        .ForMember(dst => dst.Conv, opt => opt.MapFrom(src => src.Convexity))
        .ForMember(dst => dst.Conv_eff, opt => opt.MapFrom(src => src.EffectiveConvexity))
        .ForMember(dst => dst.Conv_mod, opt => opt.MapFrom(src => src.ModifiedConvexity))
        .ForMember(dst => dst.Conv_modg, opt => opt.MapFrom(src => src.ModifiedConvexityGCurve))
        .ForMember(dst => dst.VarianceCf, opt => opt.MapFrom(src => src.CashFlowVariance))
        .ForMember(dst => dst.AiCur, opt => opt.MapFrom(src => src.AccruedInterest))
        .ForMember(dst => dst.AiPrc, opt => opt.MapFrom(src => src.AccruedInterestPercent))
        .ForMember(dst => dst.AiCur, opt => opt.MapFrom(src => src.AccruedInterest))
        .ForMember(dst => dst.NetPrCur, opt => opt.MapFrom(src => src.NetPrice))
        .ForMember(dst => dst.NetPrPrc, opt => opt.MapFrom(src => src.NetPricePercent))
        .ForMember(dst => dst.FullPrCur, opt => opt.MapFrom(src => src.FullPrice))
        .ForMember(dst => dst.FullPrPrc, opt => opt.MapFrom(src => src.FullPricePercent))
        .ForMember(dst => dst.FaceValCur, opt => opt.MapFrom(src => src.FaceValue))
        .ForMember(dst => dst.FaceValPrc, opt => opt.MapFrom(src => src.FaceValuePercent))
        .ForMember(dst => dst.G_spread, opt => opt.MapFrom(src => src.Gspread))
        .ForMember(dst => dst.Z_spread, opt => opt.MapFrom(src => src.Zspread));
    }
  }
}
