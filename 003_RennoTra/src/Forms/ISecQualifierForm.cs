using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Модальная форма выбора глубины классификатора ценных бумаг.
    /// </summary>
    public interface ISecQualifierForm : IModalForm<SecQualifierSettings>
    {
    }
}
