using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Коды компаний по ссылке на диапазон.
    /// </summary>
    [Description("Компании")]
    public interface ICompaniesAddress : IObjectsAddressSettings
    {
    }
}
