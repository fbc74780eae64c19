using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Коды индексов по ссылке на диапазон.
    /// </summary>
    [Description("Индексы")]
    public interface IIndexesAddress : IObjectsAddressSettings
    {
    }
}
