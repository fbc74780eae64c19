/*
 * Holds the parameters for a command over instruments: a from/to date range, a ViewPeriod choice
 * of table content, and header and output options. Both date wrappers have no initializer and
 * start null, unlike most sibling settings, so readers must handle a missing range.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды Bond Maturity
    /// </summary>
    public class RUPriceSettings : GenericAddressSettings, IInstrumentsAddress, IDateFromToRef,
        IFullHeader, IOutput
    {
        /// <summary>
        /// Дата от
        /// </summary>
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; }

        /// <summary>
        /// Дата до
        /// </summary>
        public ValueAddress<DateTime?> DateToValueAddress { get; set; }

        /// <summary>
        /// Содержимое таблицы
        /// </summary>
        [Description("Содержимое таблицы")]
        public ViewPeriod ViewPeriod { get; set; }

        /// <summary>
        /// Options for the implemented interfaces. All are null on a new instance.
        /// </summary>
        public HeaderTypes? HeaderType { get; set; }
        public bool? WithTooltips { get; set; }
        public string[] SelectedFields { get; set; }
        public bool? NewSheet { get; set; }
        public string FirstCellAddress { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        public string SelectedFieldsAddress { get; set; }
    }
}
