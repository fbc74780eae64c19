/*
 * Maps a short company report, a Report root element, for XmlSerializer. CompanyShortReport holds
 * registration identifiers, names, capital, status, legal address, leader, activity codes, phones
 * and counts of companies sharing the same details. Each Report-prefixed class maps one nested
 * element, mostly through attributes. These types are declared in the global namespace, not in
 * BridaZo.SparkReader.Models. Members marked DataType date are read as date-only xs:date values,
 * while DateTime members without it are read as xs:dateTime.
 */
using System;
using System.Xml.Serialization;

[XmlRoot(ElementName = "Report")]
public class CompanyShortReport {

    /// <summary>
    /// With XmlArrayItem, AccessibleFinData is a wrapper element whose Period children become the
    /// array items.
    /// </summary>
    [XmlArrayItem("Period")]
    public ReportPeriod[] AccessibleFinData { get; set; }

    /// <summary>
    /// Has no DataType, unlike the other dates here, so it is parsed as a full xs:dateTime.
    /// </summary>
    [XmlAttribute]
    public DateTime ActualDate { get; set; }

    /// <summary>
    /// An absent element leaves a value-type member at its default, such as 0 or false, which looks
    /// the same as a real value.
    /// </summary>
    public decimal CharterCapital { get; set; }

    public ReportCompanyLiquidatedWithSameInfo CompanyLiquidatedWithSameInfo { get; set; }

    public int CompanyType { get; set; }

    public ReportCompanyWithSameInfo CompanyWithSameInfo { get; set; }

    /// <summary>
    /// Read as an xs:date element, so only a date is expected.
    /// </summary>
    [XmlElement(DataType = "date")]
    public DateTime DateFirstReg { get; set; }

    public bool EGRPOIncluded { get; set; }

    public string FullNameRus { get; set; }

    public ReportIndexOfDueDiligence IndexOfDueDiligence { get; set; }

    public string INN { get; set; }

    /// <summary>
    /// A bool element, while the IsActing attribute on ReportStatus is read as an int.
    /// </summary>
    public bool IsActing { get; set; }

    public string KPP { get; set; }

    public ReportLeaderList LeaderList { get; set; }

    public ReportLegalAddresses LegalAddresses { get; set; }

    public string OGRN { get; set; }

    public ReportOKATO OKATO { get; set; }

    public ReportOKOPF OKOPF { get; set; }

    public string OKPO { get; set; }

    public ReportOKTMO OKTMO { get; set; }

    public ReportOKVED2List OKVED2List { get; set; }

    /// <summary>
    /// Phone items sit inside a PhoneList wrapper element.
    /// </summary>
    [XmlArrayItem("Phone", IsNullable = false)]
    public ReportPhone[] PhoneList { get; set; }

    public string ShortNameEn { get; set; }

    public string ShortNameRus { get; set; }

    public string SparkID { get; set; }

    public ReportStatus Status { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportStatus {

    [XmlAttribute]

    public int Code { get; set; }

    /// <summary>
    /// An xs:date attribute, so only the date part is expected.
    /// </summary>
    [XmlAttribute(DataType = "date")]

    public DateTime Date { get; set; }

    [XmlAttribute]

    public int GroupId { get; set; }

    [XmlAttribute]

    public string GroupName { get; set; }

    /// <summary>
    /// An int attribute, so text such as true fails to parse, unlike the bool IsActing on the
    /// report.
    /// </summary>
    [XmlAttribute]

    public int IsActing { get; set; }

    [XmlAttribute]

    public string Type { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportOKATO {

    [XmlAttribute]

    public string Code { get; set; }

    /// <summary>
    /// Parsed as an int, so empty or non-numeric RegionCode text makes deserialization throw.
    /// </summary>
    [XmlAttribute]

    public int RegionCode { get; set; }

    [XmlAttribute]

    public string RegionName { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportOKTMO {

    [XmlAttribute]

    public string Code { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportOKOPF {

    [XmlAttribute]

    public string Code { get; set; }

    [XmlAttribute]

    public string CodeNew { get; set; }

    [XmlAttribute]

    public string Name { get; set; }
}

/// <summary>
/// Maps the OKVED2List element.
/// </summary>
[XmlType(AnonymousType = true)]
public class ReportOKVED2List {

    /// <summary>
    /// Every OKVED element in the list, main and secondary, in document order.
    /// </summary>
    [XmlElement("OKVED")]
    public ReportOKVED2ListOKVED[] OKVED { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportOKVED2ListOKVED {

    [XmlAttribute]

    public string Code { get; set; }

    /// <summary>
    /// Marks the main activity among the entries. Nothing here limits how many entries may set it.
    /// </summary>
    [XmlAttribute]

    public bool IsMain { get; set; }

    [XmlAttribute]

    public string Name { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportLeaderList {

    /// <summary>
    /// Maps one Leader element, not a list of leaders.
    /// </summary>
    public ReportLeaderListLeader Leader { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportLeaderListLeader {

    /// <summary>
    /// A date-only attribute recording when this leader entry applies.
    /// </summary>
    [XmlAttribute(DataType = "date")]

    public DateTime ActualDate { get; set; }

    [XmlAttribute]

    public string FIO { get; set; }
    [XmlAttribute]

    public string Position { get; set; }
    [XmlAttribute]

    public string ManagementCompanyINN { get; set; }
    [XmlAttribute]

    public string ManagementCompany { get; set; }
    [XmlAttribute]

    public string INN { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportLegalAddresses {

    /// <summary>
    /// Maps one Address element, not a list.
    /// </summary>
    public ReportLegalAddressesAddress Address { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportLegalAddressesAddress {

    [XmlAttribute(DataType = "date")]

    public DateTime ActualDate { get; set; }

    [XmlAttribute]

    public string Address { get; set; }

    [XmlAttribute]

    public string BuildingNumber { get; set; }

    [XmlAttribute]

    public string BuildingType { get; set; }

    [XmlAttribute]

    public string City { get; set; }

    [XmlAttribute]

    public string FiasArea { get; set; }

    [XmlAttribute]

    public string FiasCity { get; set; }

    [XmlAttribute]

    public string FiasCode { get; set; }

    [XmlAttribute]

    public string FiasGUID { get; set; }

    [XmlAttribute]

    public string FiasPlace { get; set; }

    [XmlAttribute]

    public string FiasPlan { get; set; }

    [XmlAttribute]
    public string FiasRegion { get; set; }

    [XmlAttribute]

    public string FiasStreet { get; set; }

    /// <summary>
    /// An xs:boolean attribute: only true, false, 1 or 0 parse.
    /// </summary>
    [XmlAttribute]

    public bool IsHouseFiasGUID { get; set; }

    /// <summary>
    /// Coordinates stay text, so no number parsing or culture rules apply here.
    /// </summary>
    [XmlAttribute]

    public string Latitude { get; set; }

    [XmlAttribute]

    public string Longitude { get; set; }

    /// <summary>
    /// Parsed as an unsigned integer, so a leading zero is lost, for example 012345 becomes 12345.
    /// A negative, empty or non-numeric value fails.
    /// </summary>
    [XmlAttribute]

    public uint PostCode { get; set; }

    [XmlAttribute]

    public string Rayon { get; set; }

    [XmlAttribute]

    public string Region { get; set; }

    [XmlAttribute]

    public string StreetName { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportPhone {

    [XmlAttribute]

    public string Code { get; set; }

    [XmlAttribute]

    public string Number { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportIndexOfDueDiligence {

    [XmlAttribute]

    public string Index { get; set; }

    [XmlAttribute]

    public string IndexDesc { get; set; }
}

/// <summary>
/// One entry of AccessibleFinData: a date-only EndDate, an int IDPeriod and a Name.
/// </summary>
[XmlType(AnonymousType = true)]
public class ReportPeriod {

    [XmlAttribute(DataType = "date")]

    public DateTime EndDate { get; set; }

    [XmlAttribute]

    public int IDPeriod { get; set; }

    [XmlAttribute]

    public string Name { get; set; }

}

/// <summary>
/// Integer counts of other companies sharing this company's address, manager or phone, plus
/// phone-level counts.
/// </summary>
[XmlType(AnonymousType = true)]
public class ReportCompanyWithSameInfo {

    public int AddressCount { get; set; }

    public int AddressFTSCount { get; set; }

    public int AddressNotAffiliatedCount { get; set; }

    public int AddressWithoutRoomCount { get; set; }

    public int ManagerCountInCountry { get; set; }

    public int ManagerCountInRegion { get; set; }

    public int ManagerInnCount { get; set; }

    /// <summary>
    /// PhoneCount items inside a PhoneList wrapper. Each item keeps its count as element text.
    /// </summary>
    [XmlArrayItem("PhoneCount", IsNullable = false)]
    public ReportCompanyWithSameInfoPhoneCount[] PhoneList { get; set; }

    public ReportCompanyWithSameInfoTelephoneCount TelephoneCount { get; set; }

}

[XmlType(AnonymousType = true)]
public class ReportCompanyWithSameInfoTelephoneCount {

    [XmlAttribute]

    public string PhoneCode { get; set; }

    [XmlAttribute]

    public string PhoneNumber { get; set; }

    /// <summary>
    /// The element text goes to Value, while the attributes identify the phone it counts.
    /// </summary>
    [XmlText]

    public string Value { get; set; }
}

[XmlType(AnonymousType = true)]
public class ReportCompanyWithSameInfoPhoneCount {

    [XmlAttribute]

    public string Code { get; set; }

    [XmlAttribute]

    public string Number { get; set; }

    /// <summary>
    /// The element text goes to Value and stays a string, not a number.
    /// </summary>
    [XmlText]

    public string Value { get; set; }
}

/// <summary>
/// The same address counts, taken over liquidated companies.
/// </summary>
[XmlType(AnonymousType = true)]
public class ReportCompanyLiquidatedWithSameInfo {

    public int AddressCount { get; set; }

    public int AddressWithoutRoomCount { get; set; }

}
