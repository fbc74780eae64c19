/*
 * Lists three result filters for affiliate groups, each excluding state companies and set by
 * ownership threshold, with Description giving display text.
 */
using System.ComponentModel;

namespace RennoTra.Models
{
    public enum CompanyGroupsResultTypeAffilatesDesc
    {
        [Description("Без госкомпаний, владение >= 20%")]
        GroupsGreater20PctNoState = 1,
        [Description("Без госкомпаний, владение >= 50%")]
        GroupsGreater50PctNoState = 2,
        [Description("Без госкомпаний, владение >= 50%, без управления")]
        GroupsGreater50PctNoStateNoManagement = 3,
    }
}
