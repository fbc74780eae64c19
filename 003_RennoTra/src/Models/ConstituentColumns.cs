namespace RennoTra.Models
{
    /// <summary>
    /// Поля состава индексов (читаются из ресурсов).
    /// </summary>
    public class ConstituentColumns : BaseColumns
    {
    }
}
