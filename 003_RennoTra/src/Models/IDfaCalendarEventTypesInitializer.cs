namespace RennoTra.Models
{
    /// <summary>
    /// Типы событий календаря ЦФА.
    /// </summary>
    public interface IDfaCalendarEventTypesInitializer : IValueTextInitializer
    {
    }
}
