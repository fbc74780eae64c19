/*
 * Classes that map the XML of a SPARK-style report response onto objects for XmlSerializer. Each
 * class mirrors one element, and its attributes name the XML element or attribute each property is
 * read from. Parsing starts at SparkResponse<T>: the root Response element holds Data, whose
 * Report child becomes the caller-chosen type T, beside a ResultInfo carrying the result type,
 * execution time and an optional ErrorInfo. Nearly every leaf value is kept as raw string text, so
 * dates, counts and sums are not parsed or checked while reading; any element or attribute missing
 * from the input leaves its property null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BridaZo.SparkReader.Models
{
    /// <summary>
    /// Registration data is read from child elements, not attributes, and the date stays text, so
    /// callers must parse RegDate themselves.
    /// </summary>
    [XmlRoot(ElementName="FederalTaxRegistrationCurrent")]
    public class FederalTaxRegistrationCurrent { 
		[XmlElement(ElementName="RegDate")]
		public string RegDate { get; set; } 
		[XmlElement(ElementName="RegAuthority")]
		public string RegAuthority { get; set; } 
		[XmlElement(ElementName="RegAuthorityAddress")]
		public string RegAuthorityAddress { get; set; } 
		[XmlElement(ElementName="RegAuthorityCode")]
		public string RegAuthorityCode { get; set; } 
	}

    /// <summary>
    /// Has the same four elements as FederalTaxRegistrationCurrent, but is a separate class so each
    /// parent element maps to its own type.
    /// </summary>
    [XmlRoot(ElementName="FederalTaxRegistrationPayment")]
    public class FederalTaxRegistrationPayment { 
		[XmlElement(ElementName="RegDate")]
		public string RegDate { get; set; } 
		[XmlElement(ElementName="RegAuthority")]
		public string RegAuthority { get; set; } 
		[XmlElement(ElementName="RegAuthorityAddress")]
		public string RegAuthorityAddress { get; set; } 
		[XmlElement(ElementName="RegAuthorityCode")]
		public string RegAuthorityCode { get; set; } 
	}

    /// <summary>
    /// Combines attributes with element text: for &lt;TelephoneCount PhoneCode="495"
    /// PhoneNumber="1234567"&gt;3&lt;/TelephoneCount&gt;, PhoneCode is "495", PhoneNumber is
    /// "1234567" and Text is "3".
    /// </summary>
    [XmlRoot(ElementName="TelephoneCount")]
    public class TelephoneCount { 
		[XmlAttribute(AttributeName="PhoneCode")]
		public string PhoneCode { get; set; } 
		[XmlAttribute(AttributeName="PhoneNumber")]
		public string PhoneNumber { get; set; } 
		[XmlText]
		public string Text { get; set; } 
	}

    /// <summary>
    /// Same layout as TelephoneCount, except the attributes are named Code and Number.
    /// </summary>
    [XmlRoot(ElementName="PhoneCount")]
    public class PhoneCount { 
		[XmlAttribute(AttributeName="Code")]
		public string Code { get; set; } 
		[XmlAttribute(AttributeName="Number")]
		public string Number { get; set; } 
		[XmlText]
		public string Text { get; set; } 
	}

    /// <summary>
    /// Every count is kept as a string element, so a missing count stays null rather than becoming
    /// 0.
    /// </summary>
    [XmlRoot(ElementName="CompanyWithSameInfo")]
    public class CompanyWithSameInfo { 
		[XmlElement(ElementName="TelephoneCount")]
		public TelephoneCount TelephoneCount { get; set; } 
		[XmlElement(ElementName="PhoneList")]
		public PhoneList PhoneList { get; set; } 
		[XmlElement(ElementName="AddressCount")]
		public string AddressCount { get; set; } 
		[XmlElement(ElementName="AddressWithoutRoomCount")]
		public string AddressWithoutRoomCount { get; set; } 
		[XmlElement(ElementName="AddressNotAffiliatedCount")]
		public string AddressNotAffiliatedCount { get; set; } 
		[XmlElement(ElementName="AddressFTSCount")]
		public string AddressFTSCount { get; set; } 
		[XmlElement(ElementName="ManagerCountInCountry")]
		public string ManagerCountInCountry { get; set; } 
		[XmlElement(ElementName="ManagerCountInRegion")]
		public string ManagerCountInRegion { get; set; } 
		[XmlElement(ElementName="ManagerInnCount")]
		public string ManagerInnCount { get; set; } 
	}

    [XmlRoot(ElementName="Position")]
    public class Position { 
		[XmlAttribute(AttributeName="Code")]
		public string Code { get; set; } 
		[XmlAttribute(AttributeName="Name")]
		public string Name { get; set; } 
	}

    /// <summary>
    /// Here Position is a nested element with Code and Name attributes, whereas Person.Position is
    /// a plain attribute string.
    /// </summary>
    [XmlRoot(ElementName="Member")]
    public class Member { 
		[XmlElement(ElementName="Name")]
		public string Name { get; set; } 
		[XmlElement(ElementName="BirthdayYear")]
		public string BirthdayYear { get; set; } 
		[XmlElement(ElementName="Position")]
		public Position Position { get; set; } 
	}

    [XmlRoot(ElementName="BoardOfDirectors")]
    public class BoardOfDirectors { 
		/// <summary>
		/// XmlElement on a list means repeated Member elements sit directly under BoardOfDirectors,
		/// with no wrapping element.
		/// </summary>
		[XmlElement(ElementName="Member")]
		public List<Member> Member { get; set; } 
		[XmlAttribute(AttributeName="ActualDate")]
		public string ActualDate { get; set; } 
	}

    [XmlRoot(ElementName="ExecutiveBody")]
    public class ExecutiveBody { 
		[XmlElement(ElementName="Member")]
		public List<Member> Member { get; set; } 
		[XmlAttribute(AttributeName="ActualDate")]
		public string ActualDate { get; set; } 
	}

    [XmlRoot(ElementName="Person")]
    public class Person { 
		[XmlAttribute(AttributeName="FIO")]
		public string FIO { get; set; } 
		[XmlAttribute(AttributeName="Position")]
		public string Position { get; set; } 
		[XmlAttribute(AttributeName="INN")]
		public string INN { get; set; } 
	}

    [XmlRoot(ElementName="PersonsWithoutWarrant")]
    public class PersonsWithoutWarrant { 
		/// <summary>
		/// Declared as a single Person, not a list.
		/// </summary>
		[XmlElement(ElementName="Person")]
		public Person Person { get; set; } 
		[XmlAttribute(AttributeName="ActualDate")]
		public string ActualDate { get; set; } 
	}

    [XmlRoot(ElementName="Tenders")]
    public class Tenders { 
		[XmlAttribute(AttributeName="AdmittedNumber")]
		public string AdmittedNumber { get; set; } 
		[XmlAttribute(AttributeName="NotAdmittedNumber")]
		public string NotAdmittedNumber { get; set; } 
		[XmlAttribute(AttributeName="WinnerNumber")]
		public string WinnerNumber { get; set; } 
	}

    [XmlRoot(ElementName="Contracts")]
    public class Contracts { 
		[XmlAttribute(AttributeName="SignedNumber")]
		public string SignedNumber { get; set; } 
		[XmlAttribute(AttributeName="Sum")]
		public string Sum { get; set; } 
	}

    /// <summary>
    /// Shared by several parents (state contracts, arbitration cases, bank reports), and each
    /// parent fills only its own subset; for example, under ArbitrationCases, Tenders and Contracts
    /// stay null.
    /// </summary>
    [XmlRoot(ElementName="Year")]
    public class Year { 
		[XmlElement(ElementName="Tenders")]
		public Tenders Tenders { get; set; } 
		[XmlElement(ElementName="Contracts")]
		public Contracts Contracts { get; set; } 
		/// <summary>
		/// Named _Year because C# forbids a member with the same name as its enclosing type; the
		/// attribute still maps it to the XML attribute "Year", while Newtonsoft.Json would emit it
		/// as "_Year".
		/// </summary>
		[XmlAttribute(AttributeName="Year")]
		public string _Year { get; set; } 
		[XmlElement(ElementName="Plaintiff")]
		public Plaintiff Plaintiff { get; set; } 
		[XmlElement(ElementName="Defendant")]
		public Defendant Defendant { get; set; } 
		[XmlElement(ElementName="ThirdOrOtherPerson")]
		public ThirdOrOtherPerson ThirdOrOtherPerson { get; set; } 
		[XmlElement(ElementName="Period")]
		public List<Period> Period { get; set; } 
		/// <summary>
		/// The lowercase "name" attribute is a separate attribute from "Year" and is read
		/// independently.
		/// </summary>
		[XmlAttribute(AttributeName="name")]
		public string Name { get; set; } 
	}

    [XmlRoot(ElementName="FederalLaw94")]
    public class FederalLaw94 { 
		[XmlElement(ElementName="Year")]
		public List<Year> Year { get; set; } 
	}

    [XmlRoot(ElementName="FederalLaw223")]
    public class FederalLaw223 { 
		/// <summary>
		/// Holds a single Year element, whereas FederalLaw94 holds a list.
		/// </summary>
		[XmlElement(ElementName="Year")]
		public Year Year { get; set; } 
	}

    [XmlRoot(ElementName="StateContracts")]
    public class StateContracts { 
		[XmlElement(ElementName="FederalLaw94")]
		public FederalLaw94 FederalLaw94 { get; set; } 
		[XmlElement(ElementName="FederalLaw223")]
		public FederalLaw223 FederalLaw223 { get; set; } 
	}

    [XmlRoot(ElementName="Plaintiff")]
    public class Plaintiff { 
		[XmlAttribute(AttributeName="CasesNumber")]
		public string CasesNumber { get; set; } 
		[XmlAttribute(AttributeName="Sum")]
		public string Sum { get; set; } 
	}

    [XmlRoot(ElementName="Defendant")]
    public class Defendant { 
		[XmlAttribute(AttributeName="CasesNumber")]
		public string CasesNumber { get; set; } 
		[XmlAttribute(AttributeName="Sum")]
		public string Sum { get; set; } 
	}

    [XmlRoot(ElementName="ThirdOrOtherPerson")]
    public class ThirdOrOtherPerson { 
		[XmlAttribute(AttributeName="CasesNumber")]
		public string CasesNumber { get; set; } 
	}

    /// <summary>
    /// Totals come from attributes on this element, and the per-year
    /// Plaintiff/Defendant/ThirdOrOtherPerson breakdown comes from its repeated Year children.
    /// </summary>
    [XmlRoot(ElementName="ArbitrationCases")]
    public class ArbitrationCases { 
		[XmlElement(ElementName="Year")]
		public List<Year> Year { get; set; } 
		[XmlAttribute(AttributeName="Total")]
		public string Total { get; set; } 
		[XmlAttribute(AttributeName="Considered")]
		public string Considered { get; set; } 
		[XmlAttribute(AttributeName="Appealed")]
		public string Appealed { get; set; } 
		[XmlAttribute(AttributeName="DecisionsAndRulings")]
		public string DecisionsAndRulings { get; set; } 
		[XmlAttribute(AttributeName="Completed")]
		public string Completed { get; set; } 
	}

    [XmlRoot(ElementName="ExecutionProceedings")]
    public class ExecutionProceedings { 
		[XmlAttribute(AttributeName="Active")]
		public string Active { get; set; } 
		[XmlAttribute(AttributeName="Executed")]
		public string Executed { get; set; } 
	}

    [XmlRoot(ElementName="Pledger")]
    public class Pledger { 
		[XmlAttribute(AttributeName="Active")]
		public string Active { get; set; } 
		[XmlAttribute(AttributeName="Ceased")]
		public string Ceased { get; set; } 
	}

    [XmlRoot(ElementName="Pledgee")]
    public class Pledgee { 
		[XmlAttribute(AttributeName="Active")]
		public string Active { get; set; } 
		[XmlAttribute(AttributeName="Ceased")]
		public string Ceased { get; set; } 
	}

    [XmlRoot(ElementName="Pledges")]
    public class Pledges { 
		[XmlElement(ElementName="Pledger")]
		public Pledger Pledger { get; set; } 
		[XmlElement(ElementName="Pledgee")]
		public Pledgee Pledgee { get; set; } 
	}

    [XmlRoot(ElementName="Country")]
    public class Country { 
		[XmlAttribute(AttributeName="Code")]
		public string Code { get; set; } 
		[XmlAttribute(AttributeName="Name")]
		public string Name { get; set; } 
	}

    /// <summary>
    /// Used through Year.Period, for example inside Report101 and Report102 years, as a list of
    /// date/type pairs.
    /// </summary>
    [XmlRoot(ElementName="Period")]
    public class Period { 
		[XmlElement(ElementName="Date")]
		public string Date { get; set; } 
		[XmlElement(ElementName="Type")]
		public string Type { get; set; } 
	}

    [XmlRoot(ElementName="Report101")]
    public class Report101 { 
		[XmlElement(ElementName="Year")]
		public List<Year> Year { get; set; } 
	}

    [XmlRoot(ElementName="Report102")]
    public class Report102 { 
		[XmlElement(ElementName="Year")]
		public List<Year> Year { get; set; } 
	}

    [XmlRoot(ElementName="BankFinReportList")]
    public class BankFinReportList { 
		[XmlElement(ElementName="Report101")]
		public Report101 Report101 { get; set; } 
		[XmlElement(ElementName="Report102")]
		public Report102 Report102 { get; set; } 
	}

    /// <summary>
    /// Identity fields are string elements; ownership details come from the nested CoownersFCSM and
    /// CoownersRosstat elements.
    /// </summary>
    [XmlRoot(ElementName="CoownersHist")]
    public class CoownersHist { 
		[XmlElement(ElementName="SparkID")]
		public string SparkID { get; set; } 
		[XmlElement(ElementName="ShortName")]
		public string ShortName { get; set; } 
		[XmlElement(ElementName="OGRN")]
		public string OGRN { get; set; } 
		[XmlElement(ElementName="OKATO")]
		public string OKATO { get; set; } 
		[XmlElement(ElementName="EGRPOIncluded")]
		public string EGRPOIncluded { get; set; } 
		[XmlElement(ElementName="CoownersFCSM")]
		public CoownersFCSM CoownersFCSM { get; set; } 
		[XmlElement(ElementName="CoownersRosstat")]
		public CoownersRosstat CoownersRosstat { get; set; } 
	}

    /// <summary>
    /// The caller supplies T to match the report type, e.g. new
    /// XmlSerializer(typeof(SparkResponse&lt;X&gt;)), and the report body is read into Data.Report.
    /// </summary>
    [XmlRoot(ElementName="Response")]
    public class SparkResponse<T> { 
		[XmlElement(ElementName="Data")]
		public Data<T> Data { get; set; } 
		[XmlElement(ElementName="ResultInfo")]
		public ResultInfo ResultInfo { get; set; } 
	}

    [XmlRoot(ElementName="ResultInfo")]
    public class ResultInfo { 
		[XmlAttribute(AttributeName="ResultType")]
		public string ResultType { get; set; } 
		[XmlAttribute(AttributeName="ExecutionTime")]
		public string ExecutionTime { get; set; } 
		/// <summary>
		/// With no attribute, XmlSerializer maps this to a child element named "ErrorInfo".
		/// </summary>
		public ErrorInfo ErrorInfo { get; set; } 
	}

    /// <summary>
    /// An XmlRoot without a name makes the root element name default to the class name,
    /// "ErrorInfo".
    /// </summary>
    [XmlRoot]
    public class ErrorInfo { 
		/// <summary>
		/// Code is an int read from a child "Code" element; non-numeric text makes deserialization
		/// fail instead of yielding null.
		/// </summary>
		public int Code { get; set; } 
		public string Message { get; set; } 
	}

    /// <summary>
    /// Wraps the single Report element, whose content is deserialized as T.
    /// </summary>
    [XmlRoot(ElementName="Data")]
    public class Data<T> { 
		[XmlElement(ElementName="Report")]
		public T Report { get; set; } 
	}
}
