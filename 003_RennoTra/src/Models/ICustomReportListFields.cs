using System;
namespace RennoTra.Models
{
    /// <summary>
    /// Представление отчетов в виде интерфейса. Единственное необходимое свойство - идентификатор отчета.
    /// </summary>
    public interface ICustomReportListFields
    {
        /// <summary>GUID отчета</summary> 
        string guid { get; set; }

        /// <summary> Идентификатор недопуска банка из ПБ БД/RU_Price/Securities </summary> 
        long? fininstId { get; set; }

        /// <summary> Дата периода </summary> 
        DateTime period_date { get; set; }

        /// <summary> Наименование периода </summary> 
        string period_name { get; set; }

        /// <summary> Уникальный идентификатор эмитента </summary> 
        int? counterpartyid { get; set; }

        /// <summary> Статус отчета</summary>  
        int? status { get; set; }

        /// <summary> Дата и время последнего обновления отчета в формате  yyyy-MM-ddTHH:mm:ssZ, время UTC </summary> 
        DateTime? update_date { get; set; }
    }
}
