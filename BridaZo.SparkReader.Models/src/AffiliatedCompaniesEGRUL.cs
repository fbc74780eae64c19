/*
 * XmlSerializer binding for an AffiliatedCompaniesEGRUL element. It reads an ActualDate attribute
 * plus repeated AffiliatedCompanyEGRUL children. Each child adds a SharePartRUR share, its own
 * ActualDate and a ManagerInn to the shared AffiliatedCompany fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    [XmlRoot(ElementName="AffiliatedCompanyEGRUL")]
    public class AffiliatedCompanyEGRUL : AffiliatedCompany
    { 
        public string SharePartRUR { get; set; }
        public string ActualDate { get; set; }
        public string ManagerInn {get;set; }
    }

    [XmlRoot(ElementName = "AffiliatedCompaniesEGRUL")]
    public class AffiliatedCompaniesEGRUL
    {
        [XmlElement(ElementName = "AffiliatedCompanyEGRUL")]
        public List<AffiliatedCompanyEGRUL> AffiliatedCompanyEGRUL { get; set; }
        /// <summary>
        /// The list-level date is an attribute, while each company's ActualDate is a child element.
        /// </summary>
        [XmlAttribute(AttributeName = "ActualDate")]
        public string ActualDate { get; set; }
    }
}
