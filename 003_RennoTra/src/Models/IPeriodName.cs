namespace RennoTra.Models
{
    /// <summary>
    /// информация о периоде бухгалтерской отчетности
    /// </summary> 
    public interface IPeriodName
    {
        /// <summary> наименование периода </summary>  
        string period_name { get; }
    }
}
