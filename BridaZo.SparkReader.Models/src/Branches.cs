/*
 * Binds a Branches element to a single Branch child that holds only a Name string.
 */
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    [XmlRoot(ElementName = "Branch")]
    public class Branch
    {
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }
    }

    [XmlRoot(ElementName = "Branches")]
    public class Branches
    {
        /// <summary>
        /// A single object rather than a list, so the model holds one branch.
        /// </summary>
        [XmlElement(ElementName = "Branch")]
        public Branch Branch { get; set; }
    }
}
