/*
 * Copies data hub ListRatingsFields records into ListRatingsFieldsEx through AutoMapper's usual
 * matching of property names.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    class ListRatingsProfile : Profile
    {
        public ListRatingsProfile()
        {
            CreateMap<Efir.DataHub.Models.Models.Rating.ListRatingsFields, Models.ListRatingsFieldsEx>();
        }
    }
}
