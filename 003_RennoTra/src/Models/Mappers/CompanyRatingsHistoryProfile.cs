/*
 * Registers an AutoMapper map from CompanyRatingsHistFieldsEx to CompanyRatingsHistoryFieldsEx,
 * matching members by name.
 */
using AutoMapper;

namespace RennoTra.Models.Mappers;
internal class CompanyRatingsHistoryProfile : Profile
{
    public CompanyRatingsHistoryProfile()
    {
        CreateMap<CompanyRatingsHistFieldsEx, CompanyRatingsHistoryFieldsEx>();
    }
}
