using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек эмиссионных документов.
    /// </summary>
    public interface IEmissionDocsSettingsForm : INonModalForm<EmissionDocsSettings>
    {
    }
}
