namespace RennoTra.Models
{
    /// <summary>
    /// Поля сортировки архива торгов.
    /// </summary>
    public interface IArchiveHistorySettingsSortFieldInitializer : IValueTextInitializer
    {
    }
}
