using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Базовый класс описания полей информации по инструменту
    /// </summary>
    public interface IInstrumentFields
    {
        /// <summary> Тип выпуска/расписки/фонда</summary> 
        [Description("Тип выпуска/расписки/фонда")]
        string SecurityType { get; set; }

        /// <summary> Код страны (по ISO 3166-1 plus XS-ISIN)</summary> 
        [Description("ОКСМ-код страны")]
        string Country { get; set; }

        /// <summary> Краткое наименование финансового инструмента </summary> 
        [Description("Краткое наименование финансового инструмента")]
        string NickName { get; set; }
        /// <summary> ISIN-код </summary>  
        [Description("ISIN-код")]
        string ISINCode { get; set; }
        /// <summary> Уникальный в рамках биржи идентификационный номер, присвоенный при регистрации выпуска </summary> 
        [Description("Регистрационный номер")]
        string RegCode { get; set; }
    }
}
