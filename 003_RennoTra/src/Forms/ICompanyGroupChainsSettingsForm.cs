using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек цепочек групп компаний.
    /// </summary>
    public interface ICompanyGroupChainsSettingsForm : INonModalForm<CompanyGroupChainsSettings>
    {
    }
}
