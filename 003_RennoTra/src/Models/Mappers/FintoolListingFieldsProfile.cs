/*
 * Registers an AutoMapper map from FintoolListingFieldsEx to FintoolListingFieldsTradingEx,
 * matching members by name.
 */
using AutoMapper;

namespace RennoTra.Models.Mappers;
internal class FintoolListingFieldsProfile : Profile
{
    public FintoolListingFieldsProfile()
    {
        CreateMap<FintoolListingFieldsEx, FintoolListingFieldsTradingEx>();
    }
}
