namespace RennoTra.Models
{
    /// <summary>
    /// Типы событий календаря денежных потоков.
    /// </summary>
    public interface ICashFlowCalendarEventTypesInitializer : IValueTextInitializer
    {
    }
}
