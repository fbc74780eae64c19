/*
 * Registers an AutoMapper map from the library's FloaterDataBases to DfaFloaterDataFieldsEx,
 * matching members by name.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Dfa;

namespace RennoTra.Models.Mappers;
internal class DfaFloaterDataFieldsProfile : Profile
{
    public DfaFloaterDataFieldsProfile()
    {
        CreateMap<FloaterDataBases, DfaFloaterDataFieldsEx>();
    }
}
