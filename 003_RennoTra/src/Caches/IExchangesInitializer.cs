using RennoTra.Models;

namespace RennoTra.Caches
{
    /// <summary>
    /// Дерево торговых площадок.
    /// </summary>
    public interface IExchangesInitializer : ITreeInitializer
    {
    }
}
