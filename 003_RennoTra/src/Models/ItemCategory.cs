namespace RennoTra.Models
{
    /// <summary>
    ///  Категория элемента
    /// </summary>
    public class ItemCategory
    {
        /// <summary>
        /// Идентификатор элемента
        /// </summary>
        public long ItemId { get; set; }

        /// <summary>
        /// ID типа категории
        /// </summary>
        public int CategoryTypeId { get; set; }

        /// <summary>
        /// Наименование категории
        /// </summary>
        public string CategoryName { get; set; }
    }
}
