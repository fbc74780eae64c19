using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек мультипликаторов.
    /// </summary>
    public interface IMultipliersSettingsForm : INonModalForm<MultipliersSettings>
    {
    }
}
