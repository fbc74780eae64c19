using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Models
{
    /// <summary>
    /// Колонка, построенная по полю модели или по описанию колонки от Хаба.
    /// </summary>
    public class GenericColumnDefinition : BaseColumns
    {
        public GenericColumnDefinition()
        {
        }

        /// <summary>
        /// Колонка инструментов MOEX по описанию колонки биржи.
        /// </summary>
        public GenericColumnDefinition(SecColumnsFields column)
        {
            Code = column.name;
            NameRus = column.short_title ?? column.name;
            FullNameRus = column.title;
        }
    }
}
