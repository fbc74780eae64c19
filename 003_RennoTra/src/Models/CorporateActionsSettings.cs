/*
 * Holds the parameters for corporate actions. There are two code lists, one for companies and one
 * for instruments. Each is a nested GenericAddressSettings subclass that adds only interfaces. The
 * rest are a from/to date range, the field that dates filter on, the chosen action kinds and
 * message types, and header options. Both code lists and both date wrappers are created on
 * construction, so they are non-null on a new instance.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    public class CorporateActionsSettings: BaseSettings, IDefaultHeaderSettings, IFullHeader, IOnSheetSettings, IDateFromToRef
    {
        /// <summary>
        /// Идентификаторы компаний
        /// </summary>
        [Description("Идентификаторы компаний")]
        public CompCodes CompanyCodes { get; set; } = new CompCodes();

        /// <summary>
        /// Adds no members. Its interfaces mark the list as companies, keeping it separate from
        /// InstrumentCodes.
        /// </summary>
        public class CompCodes : GenericAddressSettings, ICompaniesAddress, IObjectsAddressSettings
        {
        }
        /// <summary>
        /// Идентификаторы инструментов
        /// </summary>
        [Description("Идентификаторы инструментов")]
        public InstrCodes InstrumentCodes { get; set; } = new InstrCodes();

        /// <summary>
        /// Instrument counterpart of CompCodes. It is also empty and differs only in its
        /// interfaces.
        /// </summary>
        public class InstrCodes : GenericAddressSettings, IInstrumentsAddress, IObjectsAddressSettings
        {
        }

        /// <summary>
        /// This wrapper and DateToValueAddress implement IDateFromToRef. Both start without a value
        /// and carry no Description.
        /// </summary>
        public ValueAddress<DateTime?> DateFromValueAddress { get; set;  } = new ValueAddress<DateTime?>();

        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();

        /// <summary>
        /// Поле даты: поле, по которому отбираются записи по датам
        /// </summary>
        [Description("Поле даты")]
        public string DateField { get; set; }

        /// <summary>
        /// Типы корпоративных действий
        /// </summary>
        [Description("Типы корпоративных действий")]
        public string[] SelectedCAKinds { get; set; }


        /// <summary>
        /// Null until set. Unlike SelectedCAKinds and SelectedMessageTypes beside it, it has no
        /// Description attribute.
        /// </summary>
        public string[] ExpandedCAKindGroups { get; set; }

        /// <summary>
        /// Типы сообщений
        /// </summary>
        [Description("Типы сообщений")]
        public string[] SelectedMessageTypes { get; set; }

        /// <summary>
        /// Header and field options for the implemented interfaces, all null by default.
        /// </summary>
        public string[] SelectedFields { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        public string SelectedFieldsAddress { get; set; }
    }
}
