using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    /// <summary>
    /// РСБУ показатели
    /// </summary>
    public class RsbuFields: IFields
    {
        /// <summary>
        /// Идентификатор, первичный ключ
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Тип значения, вид строки
        /// </summary>
        public int YEAR_TYPE { get; set; }
        /// <summary>
        /// Внутренний id отчетности
        /// </summary>
        public int ID_FORM { get; set; }
        /// <summary>
        /// Отчетность (Баланс, Отчет о прибылях и убытках и т.д.)
        /// </summary>
        public string FORM_NAME { get; set; }
        /// <summary>
        /// Периодичность (годовая, квартальная)
        /// </summary>
        public string GROUP_NAME { get; set; }
        /// <summary>
        /// id раздела в форме
        /// </summary>
        public int SECTION { get; set; }
        /// <summary>
        /// Раздел в форме
        /// </summary>
        public string SECTION_NAME { get; set; }
        /// <summary>
        /// Описание строки
        /// </summary>
        public string DESCRIPTION_ROW { get; set; }
        /// <summary>
        /// Код строки
        /// </summary>
        public int ID_ROW { get; set; }
        /// <summary>
        /// Описание строки на английском
        /// </summary>
        public string DESCRIPTION_ENG { get; set; }
        /// <summary>
        /// Код показателя
        /// </summary>
        public string PROP_NAME { get; set; }
    }
}
