namespace RennoTra.Models
{
    /// <summary>
    /// Коды компаний по ссылке на диапазон.
    /// </summary>
    public interface ICompaniesAddress : IObjectsAddressSettings
    {
    }
}
