/*
 * XmlSerializer binding for a Report root. The root has a SparkID and a Finance element, which
 * carries a BalanceType attribute and repeated FinPeriod children. Each period has name and date
 * attributes and a StringList of String rows, and each row holds form, section, name, code, value
 * and IdFinPok as attributes. All values stay strings. FinanceForm holds the same fields with Code
 * and IdFinPok as int and Value as decimal.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    /// <summary>
    /// Inside this namespace the name String refers to this class, not System.String. The lowercase
    /// string keyword is unaffected.
    /// </summary>
    [XmlRoot(ElementName = "String")]
    public class String
    {
        [XmlAttribute(AttributeName = "Form")]
        public string Form { get; set; }
        [XmlAttribute(AttributeName = "Section")]
        public string Section { get; set; }
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }
        /// <summary>
        /// The number is kept as written, so no parse failure can happen at deserialization.
        /// </summary>
        [XmlAttribute(AttributeName = "Value")]
        public string Value { get; set; }
        [XmlAttribute(AttributeName = "IdFinPok")]
        public string IdFinPok { get; set; }
    }

    [XmlRoot(ElementName = "StringList")]
    public class StringList
    {
        [XmlElement(ElementName = "String")]
        public List<String> String { get; set; }
    }

    [XmlRoot(ElementName = "FinPeriod")]
    public class FinPeriod
    {
        [XmlElement(ElementName = "StringList")]
        public StringList StringList { get; set; }
        [XmlAttribute(AttributeName = "PeriodName")]
        public string PeriodName { get; set; }
        [XmlAttribute(AttributeName = "DateBegin")]
        public string DateBegin { get; set; }
        [XmlAttribute(AttributeName = "DateEnd")]
        public string DateEnd { get; set; }
    }

    [XmlRoot(ElementName = "Finance")]
    public class Finance
    {
        /// <summary>
        /// Each FinPeriod element directly under Finance becomes one list item, in document order.
        /// </summary>
        [XmlElement(ElementName = "FinPeriod")]
        public List<FinPeriod> FinPeriod { get; set; }
        [XmlAttribute(AttributeName = "BalanceType")]
        public string BalanceType { get; set; }
    }

    /// <summary>
    /// Shares the Report root name with CompanyShortReport, so the same root element can be read by
    /// either serializer.
    /// </summary>
    [XmlRoot(ElementName = "Report")]
    public class CompanyFinanceReport
    {
        [XmlElement(ElementName = "SparkID")]
        public string SparkID { get; set; }
        /// <summary>
        /// Without an attribute, this maps by default to a child element named Finance.
        /// </summary>
        public Finance Finance { get; set; }
    }
}
