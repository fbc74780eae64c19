/*
 * A read-only row contract for a company ratings table, extending IFields. Each property carries
 * an ExcelColumn header text: current and previous rating, change, outlook, refinement and a
 * rating action with its date. The three dates are nullable, so a row can leave any of them empty.
 */
using Efir.DataHub.Models.Models;
using Common;

namespace RennoTra.Models.SheetFunctions
{
    /// <summary>
    /// ExcelColumn texts become sheet column headers; renaming one changes the visible header.
    /// </summary>
    public interface ICompanyRatingsTableFieldsWS : IFields
    {
        [ExcelColumn("Имя")]
        string Name { get; }

        [ExcelColumn("Посл")]
        string Last { get; }

        /// <summary>
        /// A nullable DateTime, so a rating without a known date leaves this cell empty instead of
        /// showing DateTime.MinValue.
        /// </summary>
        [ExcelColumn("Дата.посл")]
        System.DateTime? LastDate { get; }

        [ExcelColumn("Изменение")]
        string Change { get; }

        [ExcelColumn("Прогноз")]
        string Outlook { get; }

        [ExcelColumn("Уточнение")]
        string Advanced { get; }

        [ExcelColumn("Рейтинг.действ")]
        string NameRA { get; }

        [ExcelColumn("ДатаРД")]
        System.DateTime? DateRA { get; }

        [ExcelColumn("Пред")]
        string Prev { get; }

        [ExcelColumn("Дата.пред")]
        System.DateTime? PrevDate { get; }
    }
}
