/*
 * Types for the XML replies of company-monitoring calls, all rooted at a Response element.
 * MonitorResponseBase<T> pairs a ResultInfo with a Data array that is excluded from serialization
 * in the base class; the list responses override Data to map it to company or event items.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models.Monitoring
{
    /// <summary>
    /// Does not override Data, so only ResultInfo is read from the XML.
    /// </summary>
    [XmlRoot("Response")]
    public class MonitorDisableResponse : MonitorResponseBase<string> {}

    [XmlRoot("Response")]
    public class MonitorActivateResponse : MonitorResponseBase<string> { }
    [XmlRoot("Response")]
    public class MonitorCompaniesListResponse : MonitorResponseBase<MonitorCompanyInfo>
    {
        /// <summary>
        /// The override's own attributes apply, so a "Data" element holding "Company" items fills
        /// the array; IsNullable=false means items are not marked xsi:nil.
        /// </summary>
        [XmlArrayItem("Company", IsNullable = false)]
        public override MonitorCompanyInfo[] Data { get => base.Data; set => base.Data = value; }
    }

    public class MonitorCompanyInfo
    {
        public string SparkID { get; set; }
        public string INN { get; set; }
        public string OGRN { get; set; }
        public string OKPO { get; set; }
        public string FullName { get; set; }
    }

    [XmlRoot("Response")]
    public class MonitorEventListResponse : MonitorResponseBase<MonitorEvent>
    {
        /// <summary>
        /// The same override pattern as the company list, with "Event" items inside "Data".
        /// </summary>
        [XmlArrayItem("Event")]
        public override MonitorEvent[] Data { get => base.Data; set => base.Data = value; }
    }

    public class MonitorEvent
    {
        public int EventTypeId { get; set; }
        public string EventTypeDescription { get; set; }
        /// <summary>
        /// Repeated Company elements sit directly under each event, with no wrapper.
        /// </summary>
        [XmlElement("Company")]
        public MonitorCompanyEvent[] Company { get; set; }
    }

    public class MonitorCompanyEvent
    {
        /// <summary>
        /// SparkID is an int here, while MonitorCompanyInfo keeps it as a string.
        /// </summary>
        public int SparkID { get; set; }
        public string INN { get; set; }
        public string OGRN { get; set; }
        /// <summary>
        /// DataType "date" reads xs:date text such as 2020-05-01, so only the date part is kept.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime EventDate { get; set; }
        public bool EventSent { get; set; }
    }

    public class MonitorResponseBase<T>
    {
        public ResultInfo ResultInfo { get; set; }

        /// <summary>
        /// Ignored in the base so that subclasses that do not override Data serialize only
        /// ResultInfo.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual T[] Data { get; set; }
    }

    /// <summary>
    /// Each XmlEnum name maps spaced XML text to an identifier, e.g. "Data not found" to
    /// Datanotfound; Error, False and True have no XmlEnum, so their text must match the identifier
    /// exactly.
    /// </summary>
    public enum MonitorInfoResultType
    {
        [XmlEnum(Name = "Access denied")]
        Accessdenied,
        [XmlEnum(Name = "Already complete")]
        Alreadycomplete,
        [XmlEnum(Name = "Authentication error")]
        Authenticationerror,
        [XmlEnum(Name = "Company is branch")]
        Companyisbranch,
        [XmlEnum(Name = "Data are in progress")]
        Dataareinprogress,
        [XmlEnum(Name = "Data not found")]
        Datanotfound,
        [XmlEnum(Name = "Document not available in specified format")]
        Documentnotavailableinspecifiedformat,
        [XmlEnum(Name = "Document not exist")]
        Documentnotexist,
        [XmlEnum(Name = "Document not received")]
        Documentnotreceived,
        Error,
        False,
        [XmlEnum(Name = "Not enough money")]
        Notenoughmoney,
        [XmlEnum(Name = "Order is in progress")]
        Orderisinprogress,
        [XmlEnum(Name = "Queue limit exceeded")]
        Queuelimitexceeded,
        [XmlEnum(Name = "Report not found")]
        Reportnotfound,
        [XmlEnum(Name = "Too many rows")]
        Toomanyrows,
        True
    }
}
