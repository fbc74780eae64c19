namespace RennoTra.Models
{
    /// <summary>
    /// Поля дерева торговых площадок (читаются из ресурсов).
    /// </summary>
    public class ExchangeTreeField : BaseColumns
    {
    }
}
