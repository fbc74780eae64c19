/*
 * Settings for fields of a set of objects over a date period. It combines the inherited codes and
 * address with field and header choices and from/to dates, each held in a ValueAddress.
 */
using System;

namespace RennoTra.Models
{
    public class ObjectsPeriodFieldsSettings : GenericAddressSettings, IDateFromToRef, IFullHeader, IFieldsSettings
    {
        public string[] SelectedFields { get; set; }

        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }

        public string SelectedFieldsAddress { get; set; }

        public bool? WithTooltips { get; set; }

        public HeaderTypes? HeaderType { get; set; }

        public HeaderCaseEnum? HeaderCase { get; set; }

        /// <summary>
        /// Both date holders start non-null, because TryValidateDateFromTo calls HasError on them
        /// without a null check.
        /// </summary>
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
    }
}
