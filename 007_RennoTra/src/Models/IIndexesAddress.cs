namespace RennoTra.Models
{
    /// <summary>
    /// Коды индексов по ссылке на диапазон.
    /// </summary>
    public interface IIndexesAddress : IObjectsAddressSettings
    {
    }
}
