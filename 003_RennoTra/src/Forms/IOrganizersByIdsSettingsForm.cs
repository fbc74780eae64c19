using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек связей компаний и инструментов по ролям организаторов.
    /// </summary>
    public interface IOrganizersByIdsSettingsForm : INonModalForm<BaseOrganizersByIdsSettings>
    {
    }
}
