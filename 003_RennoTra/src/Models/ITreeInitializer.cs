using RennoTra.Caches;

namespace RennoTra.Models
{
    /// <summary>
    /// Инициализатор ListView с вкладкой Ресурсы. 
    /// </summary>
    public interface ITreeInitializer : IControlInitializer
    {
        /// <summary>
        /// Возвращает кэш <see cref="ITreeRecord"/>.
        /// </summary>
        IVeryLightCache<ITreeRecord> Cache { get; }
    }
}
