using Newtonsoft.Json;

namespace RennoTra.Models
{
    /// <summary>
    /// Общая информация о заявках
    /// </summary> 
    public interface IFindResult
    {
        /// <summary> Идентификатор инструмента правильный </summary> 
        bool IsValid { get; }

        /// <summary> Запись найдена </summary> 
        [ProviderIgnore]
        bool Found { get; }
    }
}
