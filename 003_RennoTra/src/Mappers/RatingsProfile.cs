/*
 * AutoMapper profile that turns rating records into the program's result types, naming each member
 * explicitly because source and target names differ. Aggregated security ratings and per-agency
 * security ratings both map onto RatingAggSecurityResult: the former fills RatingCode, the latter
 * RatingId and RatingAgencyId. Role-based security ratings pass their role group through
 * RoleGroupToCode to get a one-letter code, and that result can be mapped again into an extended
 * type that adds Role.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models.Ratings;

namespace RennoTra.Mappers
{
  internal class RatingsProfile : Profile
  {
    public RatingsProfile()
    {
      // Aggregated security rating: AggLvl comes from AggregatedRatingLevel and the rating date
      // becomes DateRA.
      CreateMap<RatingAggSecurityFields, RatingAggSecurityResult>()
        .ForMember(dst => dst.FinToolID, opt => opt.MapFrom(src => src.FintoolId))
        .ForMember(dst => dst.AggLvl, opt => opt.MapFrom(src => src.AggregatedRatingLevel))
        .ForMember(dst => dst.RatingCode, opt => opt.MapFrom(src => src.RatingCode))
        .ForMember(dst => dst.Value, opt => opt.MapFrom(src => src.RatingValue))
        .ForMember(dst => dst.DateRA, opt => opt.MapFrom(src => src.RatingDate));
      
      // Per-agency rows share the aggregated result type, but AggLvl takes the agency's own
      // RatingLevel and the row keeps RatingId and RatingAgencyId instead of an explicit
      // RatingCode.
      CreateMap<RatingSecurityByAgenciesFields, RatingAggSecurityResult>()
        .ForMember(dst => dst.FinToolID, opt => opt.MapFrom(src => src.FintoolId))
        .ForMember(dst => dst.AggLvl, opt => opt.MapFrom(src => src.RatingLevel))
        .ForMember(dst => dst.RatingId, opt => opt.MapFrom(src => src.RatingId))
        .ForMember(dst => dst.Value, opt => opt.MapFrom(src => src.RatingValue))
        .ForMember(dst => dst.RatingAgencyId, opt => opt.MapFrom(src => src.RatingAgencyId))
        .ForMember(dst => dst.DateRA, opt => opt.MapFrom(src => src.RatingDate));

      // Company ratings key on FinInstID, and ScaleAgg receives the rating scale id.
      CreateMap<RatingAggCompanyFields, RatingAggCompanyResult>()
        .ForMember(dst => dst.FinInstID, opt => opt.MapFrom(src => src.FininstId))
        .ForMember(dst => dst.AggLvl, opt => opt.MapFrom(src => src.AggregatedRatingLevel))
        .ForMember(dst => dst.RatingCode, opt => opt.MapFrom(src => src.RatingCode))
        .ForMember(dst => dst.Value, opt => opt.MapFrom(src => src.RatingValue))
        .ForMember(dst => dst.ScaleAgg, opt => opt.MapFrom(src => src.RatingScaleId))
        .ForMember(dst => dst.DateRA, opt => opt.MapFrom(src => src.RatingDate));
      
      // Carries both instrument and institution ids; RoleCode is the letter from RoleGroupToCode,
      // not the enum itself.
      CreateMap<RatingAggSecurityByRoleFields, RatingAggRoleForSecurityResult>()
        .ForMember(dst => dst.FinToolID, opt => opt.MapFrom(src => src.FintoolId))
        .ForMember(dst => dst.FinInstID, opt => opt.MapFrom(src => src.FininstId))
        .ForMember(dst => dst.AggLvl, opt => opt.MapFrom(src => src.AggregatedRatingLevel))
        .ForMember(dst => dst.RatingCode, opt => opt.MapFrom(src => src.RatingCode))
        .ForMember(dst => dst.Value, opt => opt.MapFrom(src => src.RatingValue))
        .ForMember(dst => dst.RoleCode, opt => opt.MapFrom(src => RoleGroupToCode(src.RoleCode)))
        .ForMember(dst => dst.DateRA, opt => opt.MapFrom(src => src.RatingDate));
      
      // Role is "instrument" only when IsFintool is true, otherwise null.
      CreateMap<RatingAggRoleForSecurityResult, RatingAggRoleForSecurityResultEx>()
        .ForMember(dst => dst.Role, opt => opt.MapFrom(src => src.IsFintool ? "instrument" : null));
    }



    /// <summary>
    /// Emitent gives "I", Guarantor "G", Issuer "O", Banks "B"; a null or any other role group
    /// falls through to null, so RoleCode stays null for it.
    /// </summary>
    private static string RoleGroupToCode(RoleGroup? roleGroup)
    {
      switch (roleGroup)
      {
        case RoleGroup.Emitent:
          return "I";
        case RoleGroup .Guarantor:
          return "G";
        case RoleGroup.Issuer:
          return "O";
        case RoleGroup.Banks:
          return "B";
      }
      return null;
    }
  }
}
