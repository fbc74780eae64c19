/*
 * XmlSerializer binding for an AffiliatedCompaniesRosstat element. It reads an ActualDate
 * attribute plus repeated AffiliatedCompanyRosstat children. Each child extends the shared
 * AffiliatedCompany fields with SharePartRUR, its own ActualDate and ManagerInn.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    [XmlRoot(ElementName = "AffiliatedCompanyRosstat")]
    public class AffiliatedCompanyRosstat : AffiliatedCompany
    {
        public string SharePartRUR { get; set; }
        public string ActualDate { get; set; }
        public string ManagerInn {get;set; }
    }

    [XmlRoot(ElementName = "AffiliatedCompaniesRosstat")]
    public class AffiliatedCompaniesRosstat
    {
        [XmlElement(ElementName = "AffiliatedCompanyRosstat")]
        public List<AffiliatedCompanyRosstat> AffiliatedCompanyRosstat { get; set; }
        /// <summary>
        /// The list-level date is an attribute, while each company's ActualDate is a child element.
        /// </summary>
        [XmlAttribute(AttributeName = "ActualDate")]
        public string ActualDate { get; set; }
    }
}
