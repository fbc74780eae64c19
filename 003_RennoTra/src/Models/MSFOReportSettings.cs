/*
 * Holds the report type for an MSFO report, plus an obsolete view property that converts to and
 * from HeaderType.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class MSFOReportSettings : ObjectsPeriodFieldsSettings, ICompaniesAddress, IObjectsAddressSettings,
        IOnSheetSettings
    {
        /// <summary>
        /// Тип отчета
        /// </summary>
        [Description("Тип отчета")]
        public MSFOReportType ReportType { get; set; }

        /// <summary>
        /// Reads RusName as Names and any other HeaderType, null included, as Descriptions. Writing
        /// Descriptions sets EngName, and any other value, null included, sets RusName. For
        /// example, setting Descriptions stores EngName, which reads back as Descriptions.
        /// </summary>
        [Obsolete("Удалить в 18 релизе")]
        public ModelFieldsView? ModelFieldsView
        {
            get => HeaderType == HeaderTypes.RusName ? RennoTra.Models.ModelFieldsView.Names : RennoTra.Models.ModelFieldsView.Descriptions;
            set => HeaderType = value == RennoTra.Models.ModelFieldsView.Descriptions ? HeaderTypes.EngName : HeaderTypes.RusName;
        }
    }
}
