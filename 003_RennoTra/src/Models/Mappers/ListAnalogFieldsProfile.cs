using AutoMapper;
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.Models.Mappers
{
    /// <summary>
    /// Профиль для картирования <see cref="ListAnalogFields"/>.
    /// </summary>
    internal class ListAnalogFieldsProfile : Profile
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ListAnalogFieldsProfile"/>.
        /// </summary>
        public ListAnalogFieldsProfile()
        {
            // Both source types fill the same destination, each matched by member name.
            CreateMap<ListAnalogFields, ListAnalogFieldsEx>();
            CreateMap<SearchAnalogFields, ListAnalogFieldsEx>();
        }
    }
}
