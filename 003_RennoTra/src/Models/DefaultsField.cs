namespace RennoTra.Models
{
    /// <summary>
    /// Поля дефолтов (читаются из ресурсов).
    /// </summary>
    public class DefaultsField : BaseColumns
    {
    }
}
