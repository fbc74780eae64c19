using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Modal settings form; the caller supplies the loader for participant types through the
    /// action.
    /// </summary>
    public interface IProfParticipantsSettingsForm : IModalForm<ProfParticipantsSettings>
    {
        /// <summary>
        /// Действие загрузки списка типов профессиональных участников рынка ценных бумаг.
        /// </summary>
        System.Action ProfPartisipantTypes { get; set; }
    }
}
