/*
 * Binds a BranchesEGRUL element to one BranchEGRUL child. The child's identifiers, manager, full
 * name and address are plain string elements named like their properties. The field set matches
 * BranchRosstat, but this wrapper holds one branch where BranchesRosstat holds a list.
 */
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    [XmlRoot(ElementName="BranchesEGRUL")]
    public class BranchesEGRUL
    {
        /// <summary>
        /// A single property, not a list, so at most one BranchEGRUL is represented.
        /// </summary>
        [XmlElement(ElementName="BranchEGRUL")]
        public BranchEGRUL BranchEGRUL { get; set; }
    }

    [XmlRoot(ElementName="BranchEGRUL")]
    public class BranchEGRUL
    {
        [XmlElement(ElementName="Name")]
        public string Name { get; set; }
        [XmlElement(ElementName="SparkID")]
        public string SparkID { get; set; }
        /// <summary>
        /// INN, OKPO and OGRN stay strings, so leading zeros in the XML text survive.
        /// </summary>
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
        [XmlElement(ElementName="OGRN")]
        public string OGRN { get; set; }
        [XmlElement(ElementName="Address")]
        public string Address { get; set; }
    }
}
