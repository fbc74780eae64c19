namespace RennoTra.Models
{
    /// <summary>
    /// Коды инструментов по ссылке на диапазон.
    /// </summary>
    public interface IInstrumentsAddress : IObjectsAddressSettings
    {
    }
}
