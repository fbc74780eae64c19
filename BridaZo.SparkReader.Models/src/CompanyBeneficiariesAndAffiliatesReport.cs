/*
 * Models a report on a company's affiliates and beneficiaries for XmlSerializer, on top of the
 * ReportBase fields. It has a Status element read from attributes, an Affiliates list and a
 * Beneficiaries list. Each affiliate carries name and identifier elements, a byte Type attribute
 * and an AffiliationType with Id and Name. Each beneficiary carries a Name, an IsFinal flag, a
 * byte Type and an optional NotFinalReason. ResultInfo sits outside the XML region but has no
 * attribute.
 */
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    public class CompanyBeneficiariesAndAffiliatesReport : ReportBase
    {
        #region XML

        [XmlElement]
        public CompanyBeneficiariesAndAffiliatesStatus Status { get; set; }

        /// <summary>
        /// Аффилированные юридического лица
        /// </summary>
        [XmlElement("Affiliates")]
        public Affiliates Affiliates { get; set; }

        /// <summary>
        /// Бенефициары юридического лица
        /// </summary>
        [XmlElement("Beneficiaries")]
        public Beneficiaries Beneficiaries { get; set; }

        #endregion XML

        /// <summary>
        /// Результаты запроса
        /// </summary>
        public string ResultInfo { get; set; }

    }

    [XmlRoot(ElementName="Status")]
    public class CompanyBeneficiariesAndAffiliatesStatus
    {
        /// <summary>
        /// Date stays a string here, unlike the DateTime Date in CompanyStatus.
        /// </summary>
        [XmlAttribute(AttributeName="Date")]
        public string Date { get; set; }
        [XmlAttribute(AttributeName="Text")]
        public string Text { get; set; }
        [XmlAttribute(AttributeName="Code")]
        public string Code { get; set; }
        /// <summary>
        /// Read as xs:boolean, so the attribute must say true, false, 1 or 0. Any other text makes
        /// deserialization fail. CompanyStatus reads its IsActing as an int.
        /// </summary>
        [XmlAttribute]
        public bool IsActing { get; set; }
    }

    [XmlRoot("Affiliates")]
    public class Affiliates
    {
        /// <summary>
        /// Repeated Affiliate elements sit directly inside Affiliates, with no further wrapper.
        /// </summary>
        [XmlElement]
        public Affiliate[] Affiliate { get; set; }
    }

    [XmlRoot("Affiliate")]
    public class Affiliate
    {
        [XmlElement]
        public string Name { get; set; }
        [XmlElement]
        public string INN { get; set; }
        [XmlElement]
        public string SparkID { get; set; }
        [XmlElement]
        public string OGRN { get; set; }
        [XmlElement("AffiliationType")]
        public AffiliateAffiliationType AffiliationType { get; set; }
        /// <summary>
        /// A byte attribute, so values outside 0 to 255 or non-numeric text fail to parse.
        /// </summary>
        [XmlAttribute]
        public byte Type { get; set; }
    }

    [XmlRoot("AffiliationType")]
    public class AffiliateAffiliationType
    {
        /// <summary>
        /// Also a byte, with the same 0 to 255 limit.
        /// </summary>
        [XmlAttribute]
        public byte Id { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
    }

    [XmlRoot("Beneficiaries")]
    public class Beneficiaries
    {
        [XmlElement]
        public Beneficiary[] Beneficiary { get; set; }
    }

    [XmlRoot("Beneficiary")]
    public class Beneficiary
    {
        /// <summary>
        /// Without an attribute, Name still maps by default to a child element named Name.
        /// </summary>
        public string Name { get; set; }
        [XmlElement]
        public BeneficiaryNotFinalReason NotFinalReason { get; set; }
        [XmlAttribute]
        public byte Type { get; set; }
        /// <summary>
        /// An xs:boolean attribute, like the IsActing attribute on Status.
        /// </summary>
        [XmlAttribute]
        public bool IsFinal { get; set; }
    }

    /// <summary>
    /// The unnamed XmlRoot only matters at the root. Used as a child, the element name comes from
    /// the NotFinalReason property.
    /// </summary>
    [XmlRoot]
    public class BeneficiaryNotFinalReason
    {
        [XmlAttribute]
        public byte Id { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
    }
}
