/*
 * Registers an AutoMapper map that turns per-agency company rating records into the local
 * aggregate rating model, with an explicit rule for each copied member.
 */
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models.Ratings;

namespace RennoTra.Mappers
{
  internal class CompanyAggRatingsProfile : AutoMapper.Profile
  {
    public CompanyAggRatingsProfile()
    {
      // RatingValue, RatingLevel and RatingDate have different names from Value, AggLvl and Date,
      // so these need explicit rules; the members with matching names are also listed explicitly.
      CreateMap<RatingCompanyByAgenciesFields, CompanyAggRatings>()
        .ForMember(dst => dst.FininstId, opt => opt.MapFrom(src => src.FininstId))
        .ForMember(dst => dst.RatingId, opt => opt.MapFrom(src => src.RatingId))
        .ForMember(dst => dst.Value, opt => opt.MapFrom(src => src.RatingValue))
        .ForMember(dst => dst.AggLvl, opt => opt.MapFrom(src => src.RatingLevel))
        .ForMember(dst => dst.Date, opt => opt.MapFrom(src => src.RatingDate))
        .ForMember(dst => dst.RatingAgencyId, opt => opt.MapFrom(src => src.RatingAgencyId))
        ;
    }
  }
}
