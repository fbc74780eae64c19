namespace RennoTra.Models
{
    /// <summary>
    /// Общая информация о заявках
    /// </summary> 
    public interface IRequestedCode
    {
        /// <summary> признак пустого кода </summary> 
        bool IsEmpty { get; set; }
        /// <summary> код запрашиваемого инструмента </summary> 
        string RequestedCode { get; set; }
        /// <summary> вид кода запрашиваемого инструмента (ISIN, Id_v69, SPARKID) </summary> 
        string RequestedType { get; set; }
        /// <summary> Название ошибки для неверно введенного идентификатора </summary>  
        string RequestedCodeError { get; set; }
        /// <summary>
        /// Returns a secondary numeric identifier as a non-nullable long, unlike the nullable ids
        /// elsewhere.
        /// </summary>
        long GetSecondaryId();
    }
}
