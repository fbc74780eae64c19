namespace RennoTra.Models
{
    /// <summary>
    /// Поля сортировки календаря денежных потоков.
    /// </summary>
    public interface ICashFlowSortFieldInitializer : IValueTextInitializer
    {
    }
}
