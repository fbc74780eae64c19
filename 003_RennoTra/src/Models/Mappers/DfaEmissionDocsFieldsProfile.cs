/*
 * Registers an AutoMapper map from DfaEmissionDocsFieldsEx to DfaEmissionDocsFieldsHyperEx,
 * matching members by name.
 */
using AutoMapper;

namespace RennoTra.Models.Mappers;
internal class DfaEmissionDocsFieldsProfile : Profile
{
    public DfaEmissionDocsFieldsProfile()
    {
        CreateMap<DfaEmissionDocsFieldsEx, DfaEmissionDocsFieldsHyperEx>();
    }
}
