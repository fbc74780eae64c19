/*
 * Registers an AutoMapper map that copies RatingAggCompanyFields into RatingAggCompanyFieldsEx,
 * pairing members by matching names.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Solvency;
using RennoTra.Models;


namespace RennoTra.Mappers
{
    internal class RatingAggCompanyFieldsProfile : Profile
    {
        public RatingAggCompanyFieldsProfile()
        {
            CreateMap<RatingAggCompanyFields, RatingAggCompanyFieldsEx>();
        }
    }
}
