using RennoTra.Models;

namespace RennoTra.Caches
{
    /// <summary>
    /// Дерево типов инструментов торговых площадок.
    /// </summary>
    public interface IExchangeTypesInitializer : ITreeInitializer
    {
    }
}
