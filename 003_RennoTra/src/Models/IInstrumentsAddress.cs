using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Коды инструментов по ссылке на диапазон.
    /// </summary>
    [Description("Инструменты")]
    public interface IInstrumentsAddress : IObjectsAddressSettings
    {
    }
}
