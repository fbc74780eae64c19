using Efir.DataHub.Models.Models;
using System.ComponentModel;

namespace RennoTra.Models.SheetFunctions
{
    /// <summary>
    /// Description texts become sheet column headers; renaming one changes the visible header.
    /// </summary>
    public interface ICompanyRatingsTableFieldsWS : IFields
    {
        [Description("Имя")]
        string Name { get; }

        [Description("Посл")]
        string Last { get; }

        /// <summary>
        /// Nullable, so a rating with no known last date leaves the cell empty.
        /// </summary>
        [Description("Дата.посл")]
        System.DateTime? LastDate { get; }

        [Description("Изменение")]
        string Change { get; }

        [Description("Прогноз")]
        string Outlook { get; }

        [Description("Уточнение")]
        string Advanced { get; }

        [Description("Рейтинг.действ")]
        string NameRA { get; }

        [Description("ДатаРД")]
        System.DateTime? DateRA { get; }

        [Description("Пред")]
        string Prev { get; }

        [Description("Дата.пред")]
        System.DateTime? PrevDate { get; }
    }
}
