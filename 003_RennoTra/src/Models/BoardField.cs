namespace RennoTra.Models
{
    /// <summary>
    /// Поля режимов торгов MOEX (читаются из ресурсов).
    /// </summary>
    public class BoardField : BaseColumns
    {
    }
}
