/*
 * Registers an AutoMapper map that turns an agency company rating record into its parallel form,
 * renaming three rating members.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class RatingCompanyByAgenciesParallelFieldsProfile : Profile
    {
        public RatingCompanyByAgenciesParallelFieldsProfile()
        {
            // RatingDate, RatingValue and RatingLevel land in Date, Value and AggLvl; any other
            // members still pair by matching names.
            CreateMap<RatingCompanyByAgenciesFieldsEx, RatingCompanyByAgenciesParallelFields>()
                .ForMember(_ => _.Date, opt => opt.MapFrom(src => src.RatingDate))
                .ForMember(_ => _.Value, opt => opt.MapFrom(src => src.RatingValue))
                .ForMember(_ => _.AggLvl, opt => opt.MapFrom(src => src.RatingLevel));
                
        }
    }
}
