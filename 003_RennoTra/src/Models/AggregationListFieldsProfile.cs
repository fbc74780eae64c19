/*
 * Registers an AutoMapper map from AggregationListFields to AggregationListFieldsReduced, so
 * members are matched by name under AutoMapper's default conventions.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;

namespace RennoTra.Models
{
    internal class AggregationListFieldsProfile : Profile
    {
        public AggregationListFieldsProfile()
        {
            CreateMap<AggregationListFields, AggregationListFieldsReduced>();
        }
    }
}
