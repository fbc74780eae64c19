using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Коды ценных бумаг Московской биржи по ссылке на диапазон.
    /// </summary>
    public interface IMoexSecuritiesAddress : IObjectsAddressSettings
    {
    }
}
