using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Общая информация о заявках
    /// </summary> 
    public interface ICheckIdentifier : IRequestedCode
    {
        /// <summary> Код принятый <see cref="IRequestedCode.RequestedCode"/> определен как тип type </summary> 
        [Description("Найденный тип")]
        string FoundType { get; set; }
        /// <summary> Идентификатор инструмента правильный </summary> 
        [Description("Признак корректности идентификатора")]
        bool IsValid { get; set; }
    }
}
