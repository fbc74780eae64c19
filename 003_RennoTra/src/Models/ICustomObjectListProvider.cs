using RennoTra.Providers;

namespace RennoTra.Models
{
    /// <summary>
    /// Провайдер пользовательских списков объектов (инструментов, компаний, индексов)
    /// </summary>
    public interface ICustomObjectListProvider : ICustomListProvider<ObjectList, ObjectListItem>
    {
    }
}
