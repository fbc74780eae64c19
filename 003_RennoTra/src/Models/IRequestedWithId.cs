namespace RennoTra.Models
{
    /// <summary>
    /// Идентификатор инструмента (расширен поставщиком базы ПБ БД/RU_Price/Securities ) 
    /// </summary>  
    public interface IRequestedWithId : IRequestedCode
    {
        /// <summary> идентификатор недопуска банка. Если null - заявка у эмитента без привязки к кредитным недопускам. </summary>  
        long? FininstId { get; set; }
    }
}
