/*
 * Copies the Moex SecuritiesFields record from the data hub into the local SecuritiesFieldsEx type
 * by property names.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    internal class MoexSecuritesFieldsProfile : Profile
    {
        public MoexSecuritesFieldsProfile()
        {
            CreateMap<Efir.DataHub.Models.Models.Moex.SecuritiesFields, Models.SecuritiesFieldsEx>();
        }
    }
}
