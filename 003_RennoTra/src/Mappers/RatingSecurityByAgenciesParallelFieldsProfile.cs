/*
 * Registers an AutoMapper map that turns an agency security rating record into its parallel form,
 * renaming three rating members.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class RatingSecurityByAgenciesParallelFieldsProfile : Profile
    {
        public RatingSecurityByAgenciesParallelFieldsProfile()
        {
            // RatingDate, RatingValue and RatingLevel land in Date, Value and AggLvl; any other
            // members still pair by matching names.
            CreateMap<RatingSecurityByAgenciesFieldsEx, RatingSecurityByAgenciesParallelFields>()
                .ForMember(_ => _.Date, opt => opt.MapFrom(src => src.RatingDate))
                .ForMember(_ => _.Value, opt => opt.MapFrom(src => src.RatingValue))
                .ForMember(_ => _.AggLvl, opt => opt.MapFrom(src => src.RatingLevel));

        }
    }
}
