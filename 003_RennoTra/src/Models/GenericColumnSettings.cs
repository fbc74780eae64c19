/*
 * Column-output settings: which fields to show, how headers look (type, case, tooltips), the
 * address of the field list, and the associated command types.
 */
using System;

namespace RennoTra.Models
{
    public class GenericColumnSettings : BaseSettings, IFullHeader, IFieldsSettings
    {
        public bool? WithTooltips { get; set; }

        public string[] SelectedFields { get; set; }

        public HeaderTypes? HeaderType { get; set; }

        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }

        public string SelectedFieldsAddress { get; set; }

        public HeaderCaseEnum? HeaderCase { get; set; }
    }
}
