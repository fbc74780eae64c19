/*
 * Holds the parameters for the company groups command: companies from GenericAddressSettings, an
 * actuality date, a result type and a groups type, plus the field and header options its
 * interfaces need. ResultTypeId starts as GroupsGreater20PctNoState and Date starts null.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Affiliates;

namespace RennoTra.Models
{
    public class CompanyGroupsSettings : GenericAddressSettings, ICompaniesAddress, IObjectsAddressSettings,
        IDefaultHeaderSettings, IFullHeader
    {
        public string SelectedFieldsAddress { get; set; }
        public string[] SelectedFields { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        public string FirstCellAddress { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }

        /// <summary>
        /// Дата актуальности
        /// </summary>
        [Description("Дата актуальности")]
        public DateTime? Date { get; set; }

        /// <summary>
        /// Тип результата
        /// </summary>
        [Description("Тип результата")]
        public ValueAddress<CompanyGroupsResultTypeAffilatesDesc> ResultTypeId { get; set; } =
            new ValueAddress<CompanyGroupsResultTypeAffilatesDesc>(
                CompanyGroupsResultTypeAffilatesDesc.GroupsGreater20PctNoState);

        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value. It also has no Description
        /// attribute, unlike Date and ResultTypeId.
        /// </summary>
        public CompanyGroupsType GroupsType { get; set; }
    }
}
