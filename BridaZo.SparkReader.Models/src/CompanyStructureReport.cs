/*
 * Models a company structure report for XmlSerializer, on top of ReportBase. It has a Status
 * element and arrays of affiliated-company and co-owner groups from three sources. Each array
 * takes every repeated element of its name. The three branch groups and the nonprofit group are
 * single objects. Each affiliated group carries its own ActualDate attribute and its own list of
 * companies.
 */
namespace BridaZo.SparkReader.Models
{
    using System.Xml.Serialization;

    public class CompanyStructureReport : ReportBase
    {
        #region XML

        /// <summary>
        /// CompanyStatus reads IsActing and Code as int and Date as xs:dateTime.
        /// CompanyBeneficiariesAndAffiliatesStatus keeps these as bool and strings.
        /// </summary>
        [XmlElement(ElementName="Status")]
        public CompanyStatus Status { get; set; }

        /// <summary>
        /// XmlElement on an array: sibling AffiliatedCompaniesFCSM elements each become one item,
        /// with no wrapper element.
        /// </summary>
        [XmlElement(ElementName="AffiliatedCompaniesFCSM")]
        public AffiliatedCompaniesFCSM[] AffiliatedCompaniesFcsms { get; set; }

        [XmlElement(ElementName="AffiliatedCompaniesEGRUL")]
        public AffiliatedCompaniesEGRUL[] AffiliatedCompaniesEgruls { get; set; }

        [XmlElement(ElementName="AffiliatedCompaniesRosstat")]
        public AffiliatedCompaniesRosstat[] AffiliatedCompaniesRosstat { get; set; }
        
        [XmlElement(ElementName="CoownersFCSM")]
        public CoownersFCSM[] CoownersFcsms { get; set; }

        [XmlElement(ElementName="CoownersEGRUL")]
        public CoownersEGRUL[] CoownersEGRUL { get; set; }
        
        [XmlElement(ElementName="CoownersRosstat")]
        public CoownersRosstat[] CoownersRosstat { get; set; }
        
        /// <summary>
        /// Branches, BranchesRosstat and BranchesEGRUL are single objects, each read from one
        /// element of that name.
        /// </summary>
        [XmlElement(ElementName = "Branches")]
        public Branches Branches { get; set; }
        
        [XmlElement(ElementName="BranchesRosstat")]
        public BranchesRosstat BranchesRosstat { get; set; }
        
        [XmlElement(ElementName="BranchesEGRUL")]
        public BranchesEGRUL BranchesEGRUL { get; set; }
        
        [XmlElement(ElementName="NonprofitOrganizationsRosstat")]
        public NonprofitOrganizationsRosstat NonprofitOrganizationsRosstat { get; set; }

        #endregion XML
    }

    [XmlRoot("Status")]
    public class CompanyStatus
    {
        [XmlAttribute]
        public int IsActing { get; set; }
        [XmlAttribute]
        public int Code { get; set; }
        [XmlAttribute]
        public string Text { get; set; }
        /// <summary>
        /// Has no DataType, so Date is parsed as a full xs:dateTime.
        /// </summary>
        [XmlAttribute]
        public System.DateTime Date { get; set; }
    }
}
