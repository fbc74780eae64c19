using AutoMapper;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models.Mappers
{
    /// <summary>
    /// Профиль для картирования <see cref="OrganizersFields"/> в <see cref="OrganizersByFintoolIdForCom"/>.
    /// </summary>
    internal class OrganizersFieldsProfile : Profile
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="OrganizersFieldsProfile"/>.
        /// </summary>
        public OrganizersFieldsProfile()
        {
            // RoleId needs an explicit source, id_org_role, because the names differ; other
            // members match by name.
            CreateMap<OrganizersFields, OrganizersByFintoolIdForCom>()
                .ForMember(dst => dst.RoleId, opt => opt.MapFrom(src => src.id_org_role));
        }
    }
}
