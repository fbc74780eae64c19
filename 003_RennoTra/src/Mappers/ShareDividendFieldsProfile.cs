using AutoMapper;
using Efir.DataHub.Models.Models.Info;
using ss = RennoTra.Models;

namespace RennoTra.Mappers
{
    /// <summary>
    /// Профиль для маппинга в ShareDividendFieldsEx
    /// </summary>
    internal class ShareDividendFieldsProfile : Profile
    {
        /// <summary>
        /// Инициализация профиля
        /// </summary>
        public ShareDividendFieldsProfile()
        {
            // Relies on name matching, so renamed dividend fields on either side stay unmapped.
            CreateMap<ShareDividendFields, ss.ShareDividendFieldsEx>();
        }
    }
}
