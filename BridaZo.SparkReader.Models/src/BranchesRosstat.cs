/*
 * Binds a BranchesRosstat element to a list of BranchRosstat children. Each child carries name,
 * identifiers, manager and address as string elements. The element names and fields are the same
 * as BranchEGRUL's, but the types are separate.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    [XmlRoot(ElementName="BranchesRosstat")]
    public class BranchesRosstat
    {
        /// <summary>
        /// XmlElement on a list: each BranchRosstat element directly under BranchesRosstat becomes
        /// one item, in document order, with no extra wrapper.
        /// </summary>
        [XmlElement(ElementName="BranchRosstat")]
        public List<BranchRosstat> BranchRosstat { get; set; }
    }

    [XmlRoot(ElementName="BranchRosstat")]
    public class BranchRosstat
    {
        [XmlElement(ElementName="Name")]
        public string Name { get; set; }
        [XmlElement(ElementName="SparkID")]
        public string SparkID { get; set; }
        [XmlElement(ElementName="INN")]
        public string INN { get; set; }
        [XmlElement(ElementName="OKPO")]
        public string OKPO { get; set; }
        [XmlElement(ElementName="OKOPFName")]
        public string OKOPFName { get; set; }
        [XmlElement(ElementName="Manager")]
        public string Manager { get; set; }
        [XmlElement(ElementName="FullName")]
        public string FullName { get; set; }
        [XmlElement(ElementName="OKATO")]
        public string OKATO { get; set; }
        /// <summary>
        /// Identifiers stay strings, so leading zeros are kept as written.
        /// </summary>
        [XmlElement(ElementName="OGRN")]
        public string OGRN { get; set; }
        [XmlElement(ElementName="Address")]
        public string Address { get; set; }
    }
}
