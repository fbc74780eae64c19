/*
 * Defines data classes that XmlSerializer fills from report XML, plus a request shape and an order
 * response that carry no XML mapping. A company report is read into SparkReport, which inherits
 * its identifier elements from ReportBase and holds one object per report section. Each section
 * class maps child elements or attributes to properties, mostly as strings, so dates, flags and
 * codes arrive unparsed. Accounting data takes a separate path: a generic Response wrapper carries
 * periods of a caller-chosen type, and SparkAccountingReport nests Period, Form and Value, where
 * some attributes and element text become decimal or int. The three coowner variants share the
 * Coowner base and are grouped by list classes built on repeated child elements; no class holds
 * shared state or needs a call order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BridaZo.SparkReader.Models
{
    #region XML Report

    /// <summary>
    /// Fields of one nonprofit organization entry, each read as element text into a string; a
    /// missing element leaves its property null. The root name matters only when this type is
    /// deserialized on its own, because when it is nested the element name comes from the
    /// XmlElement on the list property that holds it.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "NonprofitOrganizationRosstat")]
    public class NonprofitOrganizationRosstat
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "SparkID")]
        public string SparkID { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "INN")]
        public string INN { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OGRN")]
        public string OGRN { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OKPO")]
        public string OKPO { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OKOPFName")]
        public string OKOPFName { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "Manager")]
        public string Manager { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "FullName")]
        public string FullName { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OKATO")]
        public string OKATO { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "Address")]
        public string Address { get; set; }
    }

    /// <summary>
    /// Repeated NonprofitOrganizationRosstat children fill the list directly, with no wrapper
    /// element between them, so three such children give a list of three in document order.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "NonprofitOrganizationsRosstat")]
    public class NonprofitOrganizationsRosstat
    {
        [System.Xml.Serialization.XmlElement(ElementName = "NonprofitOrganizationRosstat")]
        public List<NonprofitOrganizationRosstat> NonprofitOrganizationRosstat { get; set; }
    }

    /// <summary>
    /// Adds nothing to Coowner, so CoownersFCSM can list its children under the CoownerFCSM element
    /// name while reading the same base fields.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "CoownerFCSM")]
    public class CoownerFCSM : Coowner
    { }




    /// <summary>
    /// Carries the three identifiers a caller can supply to ask for a company report. It has no
    /// serializer attributes, so any serializer uses the property names as written, and which
    /// fields must be set is decided by the code that sends it.
    /// </summary>
    public class CompanyReportRequest
    {
        public string SparkId { get; set; }

        public string Inn { get; set; }

        public string Ogrn { get; set; }
    }

    /// <summary>
    /// Common coowner fields for the three source variants. With no XmlElement attributes, each
    /// property maps to a child element of the same name, matched case-sensitively, so &lt;INN&gt;
    /// fills INN while &lt;Inn&gt; is not matched and is skipped by default.
    /// </summary>
    public class Coowner
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public string TypeHolder { get; set; }

        /// <summary>
        /// IsCompany and IsHistory are kept as text, so a value such as Y or an empty element
        /// deserializes without error, and callers compare the text themselves.
        /// </summary>
        public string IsCompany { get; set; }

        /// <summary>
        /// SharePart and ActualDate are unparsed text, so no number or date format is checked here,
        /// and any conversion happens in the code that reads these objects.
        /// </summary>
        public string SharePart { get; set; }

        public string ActualDate { get; set; }

        public string IsHistory { get; set; }

        public string SparkID { get; set; }

        public string INN { get; set; }

        public string OGRN { get; set; }

        public string OKPO { get; set; }

        public string OKOPFName { get; set; }

        public string Manager { get; set; }

        public string FullName { get; set; }

        public string OKATO { get; set; }

        public string ManagerInn { get; set; }
    }

    /// <summary>
    /// Each CoownerFCSM child element becomes one list entry, while ShareHolderCount and ActualDate
    /// come from attributes on the CoownersFCSM element itself.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "CoownersFCSM")]
    public class CoownersFCSM
    {
        [System.Xml.Serialization.XmlElement(ElementName = "CoownerFCSM")]
        public List<CoownerFCSM> CoownerFCSM { get; set; }

        /// <summary>
        /// ShareHolderCount is a string attribute, so it is not checked against the number of list
        /// entries and must be parsed before it can be used as a count.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ShareHolderCount")]
        public string ShareHolderCount { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ActualDate")]
        public string ActualDate { get; set; }
    }

    /// <summary>
    /// The three added properties carry no XmlElement attribute, so each is matched to a child
    /// element named exactly like the property.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "CoownerRosstat")]
    public class CoownerRosstat : Coowner
    {
        public string AddressOrComment { get; set; }
        public string SharePartRUR { get; set; }
        public Country Country { get; set; }
    }

    /// <summary>
    /// Same shape as CoownersFCSM but without a holder count: a list of CoownerRosstat children in
    /// document order plus an ActualDate attribute.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "CoownersRosstat")]
    public class CoownersRosstat
    {
        [System.Xml.Serialization.XmlElement(ElementName = "CoownerRosstat")]
        public List<CoownerRosstat> CoownerRosstat { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ActualDate")]
        public string ActualDate { get; set; }
    }

    /// <summary>
    /// Adds Country, SharePartRUR, InputDate and CoownerType to the base fields, all matched by
    /// property name. InputDate stays a string, like the other dates in these models.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "CoownerEGRUL")]
    public class CoownerEGRUL : Coowner
    {
        public Country Country { get; set; }
        public string SharePartRUR { get; set; }
        public string InputDate { get; set; }
        public string CoownerType { get; set; }
    }
    /// <summary>
    /// Holds the CoownerEGRUL children in document order and the section's ActualDate attribute.
    /// The three Coowners classes keep each source's list in its own property of SparkReport even
    /// though the entries share Coowner.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "CoownersEGRUL")]
    public class CoownersEGRUL
    {
        [System.Xml.Serialization.XmlElement(ElementName = "CoownerEGRUL")]
        public List<CoownerEGRUL> CoownerEGRUL { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ActualDate")]
        public string ActualDate { get; set; }
    }

    #endregion

    #region JSON Report
    /// <summary>
    /// Holds the order id and a result message as plain strings with no attributes, so a serializer
    /// maps them by property name.
    /// </summary>
    public class OrderIdResponse
    {
        public string OrderId { get; set; }

        public string ResultInfo { get; set; }
    }
    #endregion


    #region DETERMINATION
    /// <summary>
    /// Identifier elements for report types that inherit them. XmlSerializer includes inherited
    /// public properties, so SparkReport reads these from the same Report element as its own
    /// fields.
    /// </summary>
    public class ReportBase
    {
        [XmlElement(ElementName = "SparkID")]
        public string SparkID { get; set; }

        [XmlElement(ElementName = "INN")]
        public string INN { get; set; }

        [XmlElement(ElementName = "OGRN")]
        public string OGRN { get; set; }

        [XmlElement(ElementName = "OKPO")]
        public string OKPO { get; set; }

        [XmlElement(ElementName = "EGRPOIncluded")]
        public string EGRPOIncluded { get; set; }

        /// <summary>
        /// An XmlElement with no name uses the property name, so this reads the ShortName element.
        /// </summary>
        [XmlElement]
        public string ShortName { get; set; }
    }

    /// <summary>
    /// Generic envelope for the accounting periods answer, where the type argument decides how the
    /// Periods element is read. For example, a serializer built for
    /// SparkAccountingPeriodsResponse&lt;X&gt; reads Response/Data/Periods into an X, and the same
    /// XML read with another type argument maps differently.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Response")]
    public class SparkAccountingPeriodsResponse<T>
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Data")]
        public DataThis<T> Data { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "ResultInfo")]
        public ResultInfo ResultInfo { get; set; }
    }

    /// <summary>
    /// A pass-through level that matches the Data element; its root name applies only if DataThis
    /// is deserialized on its own.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Data")]
    public class DataThis<T>
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Periods")]
        public T Periods { get; set; }
    }



    /// <summary>
    /// Accounting report with one period of form values. It repeats ReportBase's identifier
    /// elements instead of inheriting them and shares the Report root name with SparkReport, so the
    /// type given to the serializer is what decides which mapping a Report document gets.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Report")]
    public class SparkAccountingReport
    {
        [System.Xml.Serialization.XmlElement(ElementName = "SparkID")]
        public string SparkID { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "ShortName")]
        public string ShortName { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "INN")]
        public string INN { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OGRN")]
        public string OGRN { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OKPO")]
        public string OKPO { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "EGRPOIncluded")]
        public string EGRPOIncluded { get; set; }

        /// <summary>
        /// A single AccReportPeriod object, not a list, so each report object holds one period.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Period")]
        public AccReportPeriod Period { get; set; }
    }

    /// <summary>
    /// DateBegin and DateEnd are string attributes, so they are neither parsed nor checked for
    /// order here, and the Form children fill Forms in document order.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Period")]
    public class AccReportPeriod
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "PeriodName")]
        public string PeriodName { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "DateBegin")]
        public string DateBegin { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "DateEnd")]
        public string DateEnd { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "Form")]
        public List<Form> Forms { get; set; }
    }

    /// <summary>
    /// One form of the period, with its ID and Power attributes and its repeated Value children.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Form")]
    public class Form
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ID")]
        public string ID { get; set; }

        /// <summary>
        /// Power is a decimal, so XmlSerializer parses it with invariant XML rules. Power="3" gives
        /// 3m and a missing attribute leaves 0, while text such as "3,0" or an empty value makes
        /// deserialization throw.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Power")]
        public decimal Power { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "Value")]
        public List<Value> Values { get; set; }
    }

    /// <summary>
    /// One reported figure, where the attributes name the line and column and the element text is
    /// the amount. Trace: &lt;Value Code="1100" Name="x" Column="4"&gt;123.45&lt;/Value&gt; gives
    /// Code "1100", Name "x", Column 4 and Val 123.45m.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Value")]
    public class Value
    {

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// Column is an int, so a missing attribute reads as 0 and non-integer text makes
        /// deserialization fail.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Column")]
        public int Column { get; set; }

        /// <summary>
        /// Named Val because a C# member cannot share its enclosing type's name. XmlText sends the
        /// element's text here, parsed as a decimal with a period separator, so empty text or a
        /// comma decimal throws.
        /// </summary>
        [System.Xml.Serialization.XmlText]
        public decimal Val { get; set; }
    }

    /// <summary>
    /// Full company report under the Report root, inheriting ReportBase's identifiers and adding
    /// one property per section element. A section is null when its element is absent, so readers
    /// must check before going deeper, for example with OKATO?.RegionName.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Report")]
    public class SparkReport : ReportBase
    {
        [XmlElement(ElementName = "CompanyType")]
        public string CompanyType { get; set; }

        /// <summary>
        /// Status values come from attributes of the Status element, not from its text.
        /// </summary>
        [XmlElement(ElementName = "Status")]
        public Status Status { get; set; }

        [XmlElement(ElementName = "IsActing")]
        public string IsActing { get; set; }

        [XmlElement(ElementName = "DateFirstReg")]
        public string DateFirstReg { get; set; }

        [XmlElement(ElementName = "ShortNameRus")]
        public string ShortNameRus { get; set; }

        [XmlElement(ElementName = "ShortNameEn")]
        public string ShortNameEn { get; set; }

        [XmlElement(ElementName = "FullNameRus")]
        public string FullNameRus { get; set; }

        [XmlElement(ElementName = "NormName")]
        public string NormName { get; set; }

        [XmlElement(ElementName = "GUID")]
        public string GUID { get; set; }

        [XmlElement(ElementName = "KPP")]
        public string KPP { get; set; }

        [XmlElement(ElementName = "BIK")]
        public string BIK { get; set; }

        [XmlElement(ElementName = "FCSMCode")]
        public string FCSMCode { get; set; }

        [XmlElement(ElementName = "RTS")]
        public string RTS { get; set; }

        /// <summary>
        /// The classifier sections from OKATO through OKOPF are typed objects that read Code and
        /// related attributes, while fields such as CharterCapital, Email and Www are plain element
        /// text.
        /// </summary>
        [XmlElement(ElementName = "OKATO")]
        public OKATO OKATO { get; set; }

        [XmlElement(ElementName = "OKTMO")]
        public OKTMO OKTMO { get; set; }

        [XmlElement(ElementName = "OKOGU")]
        public OKOGU OKOGU { get; set; }

        [XmlElement(ElementName = "OKFS")]
        public OKFS OKFS { get; set; }

        [XmlElement(ElementName = "OKOPF")]
        public OKOPF OKOPF { get; set; }

        /// <summary>
        /// OKVED2List keeps every OKVED entry; its OKVED property is only a view of the first one.
        /// </summary>
        [XmlElement(ElementName = "OKVED2List")]
        public OKVED2List OKVED2List { get; set; }

        /// <summary>
        /// CharterCapital is element text, not a number, so its format is not checked when reading.
        /// </summary>
        [XmlElement(ElementName = "CharterCapital")]
        public string CharterCapital { get; set; }

        [XmlElement(ElementName = "ChangesInNameAndLegalForm")]
        public ChangesInNameAndLegalForm ChangesInNameAndLegalForm { get; set; }

        [XmlElement(ElementName = "LeaderList")]
        public LeaderList LeaderList { get; set; }

        [XmlElement(ElementName = "LegalAddresses")]
        public LegalAddresses LegalAddresses { get; set; }

        [XmlElement(ElementName = "PhoneList")]
        public PhoneList PhoneList { get; set; }

        [XmlElement(ElementName = "Email")]
        public string Email { get; set; }

        [XmlElement(ElementName = "Www")]
        public string Www { get; set; }

        [XmlElement(ElementName = "WorkersRange")]
        public string WorkersRange { get; set; }

        [XmlElement(ElementName = "IncludeInList")]
        public IncludeInList IncludeInList { get; set; }

        [XmlElement(ElementName = "ConsolidatedIndicator")]
        public ConsolidatedIndicator ConsolidatedIndicator { get; set; }

        [XmlElement(ElementName = "IndexOfDueDiligence")]
        public IndexOfDueDiligence IndexOfDueDiligence { get; set; }

        [XmlElement(ElementName = "FailureScore")]
        public FailureScore FailureScore { get; set; }

        [XmlElement(ElementName = "PaymentIndex")]
        public PaymentIndex PaymentIndex { get; set; }

        [XmlElement(ElementName = "CompanySize")]
        public CompanySize CompanySize { get; set; }

        [XmlElement(ElementName = "FederalTaxRegistration")]
        public FederalTaxRegistration FederalTaxRegistration { get; set; }

        [XmlElement(ElementName = "FederalTaxRegistrationCurrent")]
        public FederalTaxRegistrationCurrent FederalTaxRegistrationCurrent { get; set; }

        [XmlElement(ElementName = "FederalTaxRegistrationPayment")]
        public FederalTaxRegistrationPayment FederalTaxRegistrationPayment { get; set; }

        [XmlElement(ElementName = "RegisterNumber")]
        public string RegisterNumber { get; set; }

        [XmlElement(ElementName = "CompanyWithSameInfo")]
        public CompanyWithSameInfo CompanyWithSameInfo { get; set; }

        [XmlElement(ElementName = "BoardOfDirectors")]
        public BoardOfDirectors BoardOfDirectors { get; set; }

        [XmlElement(ElementName = "ExecutiveBody")]
        public ExecutiveBody ExecutiveBody { get; set; }

        [XmlElement(ElementName = "PersonsWithoutWarrant")]
        public PersonsWithoutWarrant PersonsWithoutWarrant { get; set; }

        [XmlElement(ElementName = "StateContracts")]
        public StateContracts StateContracts { get; set; }

        [XmlElement(ElementName = "ArbitrationCases")]
        public ArbitrationCases ArbitrationCases { get; set; }

        [XmlElement(ElementName = "ExecutionProceedings")]
        public ExecutionProceedings ExecutionProceedings { get; set; }

        [XmlElement(ElementName = "Pledges")]
        public Pledges Pledges { get; set; }

        [XmlElement(ElementName = "AffiliatedCompaniesFCSM")]
        public AffiliatedCompaniesFCSM AffiliatedCompaniesFCSM { get; set; }

        [XmlElement(ElementName = "AffiliatedCompaniesRosstat")]
        public AffiliatedCompaniesRosstat AffiliatedCompaniesRosstat { get; set; }

        [XmlElement(ElementName = "AffiliatedCompaniesEGRUL")]
        public AffiliatedCompaniesEGRUL AffiliatedCompaniesEGRUL { get; set; }

        /// <summary>
        /// Coowners from the three sources sit in separate properties, each with its own list
        /// class, and entries are not merged across sources here.
        /// </summary>
        [XmlElement(ElementName = "CoownersFCSM")]
        public CoownersFCSM CoownersFCSM { get; set; }

        [XmlElement(ElementName = "CoownersRosstat")]
        public CoownersRosstat CoownersRosstat { get; set; }

        [XmlElement(ElementName = "CoownersEGRUL")]
        public CoownersEGRUL CoownersEGRUL { get; set; }

        [XmlElement(ElementName = "Branches")]
        public Branches Branches { get; set; }

        [XmlElement(ElementName = "BranchesRosstat")]
        public BranchesRosstat BranchesRosstat { get; set; }

        [XmlElement(ElementName = "NonprofitOrganizationsRosstat")]
        public NonprofitOrganizationsRosstat NonprofitOrganizationsRosstat { get; set; }

        [XmlElement(ElementName = "BankFinReportList")]
        public BankFinReportList BankFinReportList { get; set; }

        [XmlElement(ElementName = "CoownersHist")]
        public CoownersHist CoownersHist { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Status")]
    public class Status
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Date")]
        public string Date { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }
    }

    /// <summary>
    /// The code, region name and region code are all string attributes, so leading zeros in the
    /// codes are kept.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OKATO")]
    public class OKATO
    {

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "RegionName")]
        public string RegionName { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "RegionCode")]
        public string RegionCode { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OKTMO")]
    public class OKTMO
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }
    }

    /// <summary>
    /// OKOGU, OKFS and the OKVED entries share a Code and Name attribute pair, and OKOPF adds
    /// CodeNew alongside Code.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OKOGU")]
    public class OKOGU
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OKFS")]
    public class OKFS
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

    }

    /// <summary>
    /// Change reuses OKOPF, so a past legal form is read with the same attribute mapping as the
    /// current one in SparkReport.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OKOPF")]
    public class OKOPF
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "CodeNew")]
        public string CodeNew { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// IsMain is kept as text, and nothing in this class uses it to pick an entry.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OKVED")]
    public class OKVED
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsMain")]
        public string IsMain { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OKVED2List")]
    public class OKVED2List
    {
        /// <summary>
        /// XmlIgnore keeps this view out of serialization, so the OKVED elements are mapped only
        /// once, through OKVEDs.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OKVED OKVED
        {
            // Returns the first element in document order, not the one flagged by IsMain, and null
            // when the list is null or empty. For example, entries A, B and C give A.
            get { return OKVEDs != null && OKVEDs.Count > 0 ? OKVEDs[0] : null; }
            // Replaces the whole list: with three entries, assigning X leaves just [X], and
            // assigning null sets OKVEDs to null.
            set { OKVEDs = value == null ? null : new List<OKVED> { value }; }
        }

        /// <summary>
        /// Every OKVED element in the list, main and secondary, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "OKVED")]
        public List<OKVED> OKVEDs { get; set; }
    }

    /// <summary>
    /// One past name or legal form, where Name, OGRN and ChangeDate are element text and OKOPF is a
    /// nested element with its own attributes.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Change")]
    public class Change
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OGRN")]
        public string OGRN { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "OKOPF")]
        public OKOPF OKOPF { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "ChangeDate")]
        public string ChangeDate { get; set; }
    }

    /// <summary>
    /// Repeated Change children fill the list in document order, and nothing here sorts them by
    /// ChangeDate.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "ChangesInNameAndLegalForm")]
    public class ChangesInNameAndLegalForm
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Change")]
        public List<Change> Change { get; set; }
    }

    /// <summary>
    /// Leader details are attributes of the Leader element, with ActualDate kept as an unparsed
    /// string.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Leader")]
    public class Leader
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ActualDate")]
        public string ActualDate { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FIO")]
        public string FIO { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Position")]
        public string Position { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "LeaderList")]
    public class LeaderList
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Leader")]
        public List<Leader> Leader { get; set; }
    }

    /// <summary>
    /// Address read entirely from attributes, covering both the plain parts and the Fias fields.
    /// Every value is a string, so PostCode keeps any leading zeros.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Address")]
    public class Address
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "PostCode")]
        public string PostCode { get; set; }

        /// <summary>
        /// The attribute named Address maps to _Address because C# does not allow a member to have
        /// the same name as its enclosing class.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Address")]
        public string _Address { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "REGION")]
        public string REGION { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "CITY")]
        public string CITY { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "STREETNAME")]
        public string STREETNAME { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "BUILDINGNUMBER")]
        public string BUILDINGNUMBER { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasGUID")]
        public string FiasGUID { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasCode")]
        public string FiasCode { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasRegion")]
        public string FiasRegion { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasArea")]
        public string FiasArea { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasCity")]
        public string FiasCity { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasPlace")]
        public string FiasPlace { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasPlan")]
        public string FiasPlan { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FiasStreet")]
        public string FiasStreet { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ActualDate")]
        public string ActualDate { get; set; }
    }

    /// <summary>
    /// Holds a single Address property rather than a list, so it keeps one address object.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "LegalAddresses")]
    public class LegalAddresses
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Address")]
        public Address Address { get; set; }
    }

    /// <summary>
    /// The number is split into Code and Number attributes, both kept as strings.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Phone")]
    public class Phone
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Number")]
        public string Number { get; set; }
    }

    /// <summary>
    /// Phone and PhoneCount children are gathered into two separate lists, each in document order,
    /// and the two lists are not checked against each other.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "PhoneList")]
    public class PhoneList
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Phone")]
        public List<Phone> Phone { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "PhoneCount")]
        public List<PhoneCount> PhoneCount { get; set; }
    }

    /// <summary>
    /// Id and IsNegative come from attributes and the element text goes to Text, so &lt;ListName
    /// Id="7" IsNegative="1"&gt;abc&lt;/ListName&gt; gives Id "7", IsNegative "1" and Text "abc".
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "ListName")]
    public class ListName
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsNegative")]
        public string IsNegative { get; set; }

        [System.Xml.Serialization.XmlText]
        public string Text { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "IncludeInList")]
    public class IncludeInList
    {
        [System.Xml.Serialization.XmlElement(ElementName = "ListName")]
        public List<ListName> ListName { get; set; }
    }

    /// <summary>
    /// A name and value pair: &lt;AddField Name="a"&gt;b&lt;/AddField&gt; reads as Name "a" and
    /// Text "b".
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "AddField")]
    public class AddField
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlText]
        public string Text { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "AddInfo")]
    public class AddInfo
    {
        [System.Xml.Serialization.XmlElement(ElementName = "AddField")]
        public List<AddField> AddField { get; set; }
    }

    /// <summary>
    /// Combines Value and Description attributes with a nested AddInfo element, whose AddField
    /// children carry extra named values.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "ConsolidatedIndicator")]
    public class ConsolidatedIndicator
    {
        [System.Xml.Serialization.XmlElement(ElementName = "AddInfo")]
        public AddInfo AddInfo { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Value")]
        public string Value { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// IndexOfDueDiligence, FailureScore and PaymentIndex each pair a value attribute with a
    /// description attribute, both strings. A score must be parsed before it is compared, because
    /// an ordinal text comparison puts "10" before "9".
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "IndexOfDueDiligence")]
    public class IndexOfDueDiligence
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Index")]
        public string Index { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "IndexDesc")]
        public string IndexDesc { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "FailureScore")]
    public class FailureScore
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FailureScoreValue")]
        public string FailureScoreValue { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FailureScoreDesc")]
        public string FailureScoreDesc { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "PaymentIndex")]
    public class PaymentIndex
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "PaymentIndexValue")]
        public string PaymentIndexValue { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "PaymentIndexDesc")]
        public string PaymentIndexDesc { get; set; }
    }

    /// <summary>
    /// Revenue is a string attribute next to its Description, so no number format is imposed when
    /// reading.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "CompanySize")]
    public class CompanySize
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Revenue")]
        public string Revenue { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Unlike the attribute-based sections above, registration details are child elements, so
    /// RegDate, RegAuthority and RegAuthorityAddress come from element text.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "FederalTaxRegistration")]
    public class FederalTaxRegistration
    {
        [System.Xml.Serialization.XmlElement(ElementName = "RegDate")]
        public string RegDate { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "RegAuthority")]
        public string RegAuthority { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "RegAuthorityAddress")]
        public string RegAuthorityAddress { get; set; }
    }
    #endregion
}
