using System;
using System.ComponentModel;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Affiliates;

namespace RennoTra.Models
{
    /// <summary>
    /// This class derives from BaseSettings rather than GenericAddressSettings, so it declares
    /// CodesAddress and Codes itself to meet ICompaniesAddress.
    /// </summary>
    public class CompanyGroupChainsSettings : BaseSettings, ICompaniesAddress, IObjectsAddressSettings,
        IDefaultHeaderSettings, IFullHeader
    {
        /// <summary>
        /// Условие окончания построения цепочки связей. Необязательный, по умолчанию 1.
        /// </summary>
        [Description("Условие окончания построения цепочки связей. Необязательный, по умолчанию 1.")]
        public StopWhen StopWhen { get; set; } = StopWhen.Limit20Pct;

        /// <summary>
        /// Минимальное значение доли владения. Необязательный, по умолчанию 20.
        /// </summary>
        [Description("Минимальное значение доли владения. Необязательный, по умолчанию 20.")]
        public int MinSharePart { get; set; } = 20;

        /// <summary>
        /// Использовать связи управления. Необязательный, по умолчанию true.
        /// </summary>
        [Description("Использовать связи управления. Необязательный, по умолчанию true.")]
        public bool UseManagementRelations { get; set; } = true;

        /// <summary>
        /// Тип результата
        /// </summary>
        [Description("Тип результата")]
        public ValueAddress<CompanyGroupsResultTypeAffilatesDesc> ResultTypeId { get; set; } = new ValueAddress<CompanyGroupsResultTypeAffilatesDesc>(CompanyGroupsResultTypeAffilatesDesc.GroupsGreater20PctNoState);

        /// <summary>
        /// Codes can be given either as a sheet address or as literal TypedId values. Neither
        /// property has a default, so both start out null.
        /// </summary>
        public string CodesAddress { get; set; }
        public TypedId[] Codes { get; set; }
        public string[] SelectedFields { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }

        /// <summary>
        /// Дата актуальности. Необязательный, по умолчанию текущая дата
        /// </summary>
        [Description("Дата актуальности. Необязательный, по умолчанию текущая дата")]
        public DateTime? ActualDate { get; set; }

        /// <summary>
        /// Unlike the options above, these layout members have no defaults. Null means "not set",
        /// so consumers must handle null.
        /// </summary>
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public string SelectedFieldsAddress { get; set; }
        public bool? WithTooltips { get; set; }
    }
}
