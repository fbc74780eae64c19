/*
 * Holds the parameters for the defaults command: instruments from GenericAddressSettings, a
 * from/to date range, and field, header and output placement options. Both dates are ValueAddress
 * wrappers created without a value, so the wrappers are never null on a new instance, but the
 * dates start empty.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды Дефолты
    /// </summary>
    public class DefaultsSettings : GenericAddressSettings, IInstrumentsAddress, IOutput, IDateFromToRef,
        IDefaultHeaderSettings, IFieldsSettings
    {
        /// <summary>
        /// Начальная дата
        /// </summary>
        [Description("Начальная дата")]
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();
        /// <summary>
        /// Конечная дата
        /// </summary>
        [Description("Конечная дата")]
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();

        public string[] SelectedFields { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public string FirstCellAddress { get; set; }

        #region bl only

        /// <summary>
        /// Nullable, so the initial null stays distinct from false. Like the rest of its region, it
        /// has no Description attribute.
        /// </summary>
        public bool? Sort { get; set; }

        #endregion

        /// <summary>
        /// Tuple of a command type and a dependent command type, both null by default.
        /// </summary>
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        public string SelectedFieldsAddress { get; set; }
        public bool? NewSheet { get; set; }
    }
}
