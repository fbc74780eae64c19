/*
 * Non-modal company groups settings form with a settable groups type.
 */
namespace RennoTra.Forms
{
    public interface ICompanyGroupsSettingsForm : INonModalForm<Models.CompanyGroupsSettings>
    {
        Models.CompanyGroupsType GroupsType { get; set; }
    }
}
