/*
 * Registers two AutoMapper maps from security aggregate rating records, one into
 * RatingAggSecurityFieldsEx and one into a role-tagged form.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class RatingAggSecurityFieldsProfile : Profile
    {
        public RatingAggSecurityFieldsProfile()
        {
            // The Solvency type is fully qualified because the bare name on the next map resolves
            // to the imported Rating namespace.
            CreateMap<Efir.DataHub.Models.Models.Solvency.RatingAggSecurityFields, RatingAggSecurityFieldsEx>();

            // Every mapped record gets RoleCode set to RoleGroup.Debt, whatever the source holds;
            // all other members pair by name.
            CreateMap<RatingAggSecurityFields, RatingAggSecurityByRoleFields>()
                .ForMember(_ => _.RoleCode, opt => opt.MapFrom(src => RoleGroup.Debt));
        }
    }
}
