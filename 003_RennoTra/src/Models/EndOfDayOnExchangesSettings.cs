/*
 * Holds the parameters for end-of-day results across trading sites: a site list, instrument codes,
 * a date range and header options. UseDefaultTradeSite and IsOfficial both start true. Unlike most
 * sibling settings, it derives from BaseSettings and keeps instrument codes directly in
 * CodesAddress and Codes.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class EndOfDayOnExchangesSettings : BaseSettings, IInstrumentsAddress, IOnSheetSettings, IDateFromToRef,
        IFullHeader, IDefaultHeaderSettings
    {
        /// <summary>
        /// Список площадок
        /// </summary>
        [Description("Список площадок")]
        public GenericAddressSettings TradeSites { get; set; } = new GenericAddressSettings();

        /// <summary>
        /// Возвращать данные по основной площадке
        /// </summary>
        [Description("Возвращать данные по основной площадке")]
        public bool UseDefaultTradeSite { get; set; } = true;

        /// <summary>
        /// Официальные итоги
        /// </summary>
        [Description("Официальные итоги")]
        public bool IsOfficial { get; set; } = true;

        /// <summary>
        /// A plain address string and array, not a ValueAddress. Both start null.
        /// </summary>
        public string CodesAddress { get; set; }
        public TypedId[] Codes { get; set; }
        /// <summary>
        /// No initializer, so both date wrappers are null on a new instance, unlike
        /// HolidaysSettings, and code that reads them must allow for null.
        /// </summary>
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; }
        public ValueAddress<DateTime?> DateToValueAddress { get; set; }
        public string[] SelectedFields { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public string SelectedFieldsAddress { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
    }
}
