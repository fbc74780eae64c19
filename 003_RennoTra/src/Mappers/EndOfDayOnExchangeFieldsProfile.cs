/*
 * Registers an AutoMapper profile that converts the base end-of-day fields type into its trading
 * subclass.
 */
using AutoMapper;

using RennoTra.Models;

namespace RennoTra.Mappers
{
    /// <summary>
    /// Профиль маппинга
    /// </summary>
    internal class EndOfDayOnExchangeFieldsProfile : Profile
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public EndOfDayOnExchangeFieldsProfile()
        {
            // Members map by matching names; the target only overrides GetSecondaryId, which
            // returns id, or zero when id is null.
            this.CreateMap<EndOfDayOnExchangeFieldsEx, EndOfDayOnExchangeFieldsExTrading>();
        }
    }
}
