/*
 * Copies a data hub ListOrgRolesFields record into ListOrgRolesFieldsEx, filling the properties
 * whose names match on both types.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    class ListOrgRolesFieldsProfile : Profile
    {
        public ListOrgRolesFieldsProfile()
        {
            CreateMap<Efir.DataHub.Models.Models.Info.ListOrgRolesFields, Models.ListOrgRolesFieldsEx>();
        }
    }
}
