using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    /// <summary>
    /// Аффилированные компании
    /// </summary>
    [XmlRoot(ElementName = "AffiliatedCompanyFCSM")]
    public class AffiliatedCompany
    {
        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// No summary given; maps to the element of the same name.
        /// </summary>
        public string SparkID { get; set; }

        /// <summary>
        /// Адрес
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// ОГРН
        /// </summary>
        public string OGRN { get; set; }

        /// <summary>
        /// Руководитель
        /// </summary>
        public string Manager { get; set; }

        /// <summary>
        /// ФИО
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// ОКАТО
        /// </summary>
        public string OKATO { get; set; }

        /// <summary>
        /// Доля
        /// </summary>
        public string SharePart { get; set; }

        /// <summary>
        /// ИНН
        /// </summary>
        public string INN { get; set; }

        /// <summary>
        /// ОКПО
        /// </summary>
        public string OKPO { get; set; }

        /// <summary>
        /// ИНН управляющего
        /// </summary>
        public string ManagerInn { get; set; }

        /// <summary>
        /// ОКОПФ
        /// </summary>
        public string OKOPFName { get; set; }
    }
}
