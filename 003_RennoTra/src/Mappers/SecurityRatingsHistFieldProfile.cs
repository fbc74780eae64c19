/*
 * Registers a default AutoMapper map, matching members by name, from rating history fields to the
 * sheet-function model SecurityRatingsHistFieldsEx.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;
using ss = RennoTra.Models.SheetFunctions;

namespace RennoTra.Mappers
{
    internal class SecurityRatingsHistFieldProfile : Profile
    {
        public SecurityRatingsHistFieldProfile()
        {
            CreateMap<SecurityRatingsHistFields, ss.SecurityRatingsHistFieldsEx>();
        }
    }
}
