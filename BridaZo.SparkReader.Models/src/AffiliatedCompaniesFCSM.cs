/*
 * Binds an AffiliatedCompaniesFCSM element to its ActualDate attribute and its repeated
 * AffiliatedCompanyFCSM children. The child type adds no fields to AffiliatedCompany.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    [XmlRoot(ElementName="AffiliatedCompaniesFCSM")]
    public class AffiliatedCompaniesFCSM
    {
        [XmlElement(ElementName="AffiliatedCompanyFCSM")]
        public List<AffiliatedCompanyFCSM> AffiliatedCompanyFCSM { get; set; }
        [XmlAttribute(AttributeName="ActualDate")]
        public string ActualDate { get; set; }
    }

    public class AffiliatedCompanyFCSM: AffiliatedCompany
    {
    }
}
