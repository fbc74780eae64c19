/*
 * Converts a local MetadataColumns object into MetadataDictionaryColumns, copying the properties
 * whose names match.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    class MetadataColumnsProfile : Profile
    {
        public MetadataColumnsProfile()
        {
            CreateMap<Models.MetadataColumns, Models.MetadataDictionaryColumns>();
        }
    }
}
