using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер пользовательских списков фильтров
    /// </summary>
    public interface ICustomFilterListProvider : ICustomListProvider<FilterList, FilterItem>
    {
    }
}
