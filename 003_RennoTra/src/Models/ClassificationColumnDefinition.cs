namespace RennoTra.Models
{
    /// <summary>
    /// Классификатор или категория, выводимые колонкой: Id - код классификатора, группа - его
    /// классификация.
    /// </summary>
    public class ClassificationColumnDefinition : BaseGroupedColumns
    {
        public long? Id { get; set; }

        public string GroupNameFull { get; set; }
    }
}
