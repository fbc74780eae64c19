/*
 * Registers an AutoMapper map that copies RatingsHistoryFields into RatingsHistoryFieldsEx,
 * pairing members by name.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;


namespace RennoTra.Mappers
{
    internal class RatingsHistoryFieldsProfile : Profile
    {
        public RatingsHistoryFieldsProfile()
        {
            // The target is reached as Models.RatingsHistoryFieldsEx because RennoTra.Models is
            // not imported here.
            CreateMap<RatingsHistoryFields, Models.RatingsHistoryFieldsEx>();
        }
    }
}
