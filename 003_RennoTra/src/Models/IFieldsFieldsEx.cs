using Efir.DataHub.Models.Models;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// IFields Record
    /// </summary>
    public interface IFieldsFieldsEx : IFields
    {
        /// <summary>
        /// CodeName поля
        /// </summary>
        [Description("CodeName")]
        string name { get; set; }

        /// <summary>
        /// Наименование поля на русском
        /// </summary>
        [Description("ShortNameRus")]
        string full_name_rus { get; set; }

        /// <summary>
        /// Комментарий поля на русском
        /// </summary>
        [Description("FullNameRus")]
        string comment_rus { get; set; }
    }
}
