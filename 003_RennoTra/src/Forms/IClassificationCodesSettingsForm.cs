using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Модальная форма выбора классификаторов и категорий.
    /// </summary>
    public interface IClassificationCodesSettingsForm : IModalForm<ClassificationCodesSettings>
    {
    }
}
