/*
 * Holds the parameters for listing companies' MSFO reports: a report type, company codes from
 * GenericAddressSettings, and field and header options. MSFOReportType has no initializer, so it
 * starts at the enum's zero value.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class MsfoReportsListSettings : GenericAddressSettings, ICompaniesAddress, IObjectsAddressSettings,
        IOnSheetSettings, IDefaultHeaderSettings, IFullHeader
    {
        /// <summary>
        /// Тип отчетности
        /// </summary>
        [Description("Тип отчетности")]
        public MSFOReportType MSFOReportType { get; set; }

        /// <summary>
        /// These implement the header interfaces and stay null until assigned.
        /// </summary>
        public string SelectedFieldsAddress { get; set; }
        public string[] SelectedFields { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        public string FirstCellAddress { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set;}
    }
}
