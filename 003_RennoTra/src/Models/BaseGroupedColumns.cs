namespace RennoTra.Models
{
    /// <summary>
    /// Колонка, входящая в группу колонок.
    /// </summary>
    public class BaseGroupedColumns : BaseColumns
    {
        /// <summary>
        /// Код группы.
        /// </summary>
        public string GroupCode { get; set; }

        /// <summary>
        /// Наименование группы.
        /// </summary>
        public string GroupName { get; set; }
    }
}
