/*
 * Two result kinds for company groups, groups or linked companies, plus aliases that map onto them
 * and carry matching Description text.
 */
using System.ComponentModel;

namespace RennoTra.Models
{
    public enum CompanyGroupsType
    {
        [Description("Группы")]
        GroupsList = 0,

        [Description("Связанные компании")]
        Inclusions = 1,

        /// <summary>
        /// Aliases that parse to the value 0.
        /// </summary>
        [Description("Группы")]
        ByInclusions = GroupsList,
        [Description("Группы")]
        ResultTypeInclusion = GroupsList,
        [Description("Связанные компании")]
        ByAffiliates = Inclusions,
        [Description("Связанные компании")]
        AffiliateCompany = Inclusions,
        [Description("Связанные компании")]
        GroupsMembers = Inclusions,
    }
}
