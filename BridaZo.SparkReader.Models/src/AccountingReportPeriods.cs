/*
 * XmlSerializer binding for a Periods document. Each repeated Period child becomes one AccPeriod,
 * and its Date and Name stay raw strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    [XmlRoot(ElementName="Periods")]
    public class AccountingReportPeriods
    {
        /// <summary>
        /// The list has no wrapper element: Period elements sit directly under Periods.
        /// </summary>
        [XmlElement(ElementName="Period")]
        public List<AccPeriod> Periods { get; set; }
    }

    [XmlRoot(ElementName="Period")]
    public class AccPeriod
    {
        [XmlElement(ElementName="Date")]
        public string Date { get; set; }
        [XmlElement(ElementName="Name")]
        public string Name { get; set; }
    }

}
