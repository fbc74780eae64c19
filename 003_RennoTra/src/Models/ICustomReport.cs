namespace RennoTra.Models
{
    /// <summary>
    /// Представление отчетов в виде интерфейса. Единственное необходимое свойство - идентификатор отчета.
    /// </summary>
    public interface ICustomReport
    {
        /// <summary>
        /// Идентификатор. 
        /// </summary>
        string report_id { get; set; }
    }
}
