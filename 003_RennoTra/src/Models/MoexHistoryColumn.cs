using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Models
{
    /// <summary>
    /// Поле итогов торгов MOEX по описанию колонки биржи; поля различаются по торговой системе и
    /// рынку.
    /// </summary>
    public class MoexHistoryColumn : BaseColumns
    {
        public MoexHistoryColumn()
        {
        }

        /// <summary>
        /// Скрытые биржей колонки не выводятся по умолчанию.
        /// </summary>
        public MoexHistoryColumn(HistoryColumnsFields column)
        {
            Code = column.name;
            NameRus = column.short_title ?? column.name;
            FullNameRus = column.title;
            Engine = column.engine;
            Market = column.market;
            IsDefault = column.is_hidden != 1;
        }

        public string Engine { get; set; }

        public string Market { get; set; }
    }
}
