/*
 * Holds the parameters for the holidays command: a year, a country code and a company code, a
 * from/to period and the OnlyBannerDays flag. The year and both codes are nullable ValueAddress
 * wrappers, and header field options are included too. Every wrapper is created empty on
 * construction and the flag starts false, so no filter is set until one is assigned. Year and
 * period are separate parameters. How they combine is left to the code that reads these settings.
 */
using System;
using System.ComponentModel;


namespace RennoTra.Models
{
    /// <summary>
    /// Праздничные дни
    /// </summary>
    public class HolidaysSettings : BaseSettings, IDateFromToRef, IFullHeader
    {
        /// <summary>
        /// Год
        /// </summary>
        [Description("Год")]
        public ValueAddress<int?> YearAddress { get; set; } = new ValueAddress<int?>();

        /// <summary>
        /// Код страны
        /// </summary>
        [Description("Код страны")]
        public ValueAddress<TypedId?> CountryCodeAddress { get; set; } = new ValueAddress<TypedId?>();

        /// <summary>
        /// Код компании
        /// </summary>
        [Description("Код компании")]
        public ValueAddress<TypedId?> CompanyCodeAddress { get; set; } = new ValueAddress<TypedId?>();

        /// <summary>
        /// Начало периода
        /// </summary>
        [Description("Начало периода")]
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

        /// <summary>
        /// Окончание периода
        /// </summary>
        [Description("Окончание периода")]
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();

        /// <summary>
        /// Только праздничные дни
        /// </summary>
        [Description("Только праздничные дни")]
        public bool OnlyBannerDays { get; set; }

        /// <summary>
        /// These implement IFullHeader. They have no Description attribute and are null until
        /// assigned.
        /// </summary>
        public string[] SelectedFields { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public string SelectedFieldsAddress { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
    }
}
