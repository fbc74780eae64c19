using System.ComponentModel;
using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Коды ценных бумаг Московской биржи по ссылке на диапазон.
    /// </summary>
    [Description("Ценные бумаги")]
    public interface IMoexSecuritiesAddress : IObjectsAddressSettings
    {
    }
}
