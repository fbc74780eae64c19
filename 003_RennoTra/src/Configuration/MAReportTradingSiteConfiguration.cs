/*
 * Declares the report's configuration section, which holds three nested collections (fields,
 * trading sites, periods) and a list of common field names. Trading sites are keyed by Id and read
 * from "site" tags. Each carries names, string-array attributes for boards, symbol suffixes and
 * fields, and an official-results flag. The Language value chooses which name GetName returns.
 */
using RennoTra.Models;
using System.ComponentModel;
using System.Configuration;

namespace RennoTra.Configuration
{
    public class MAReportTradingSite : ConfigurationElement
    {
        [ConfigurationProperty("id", DefaultValue = 0, IsRequired = true, IsKey = true)]
        public int Id
        {
            get => (int)this["id"];
            set => this["id"] = value;
        }

        /// <summary>
        /// Spaces are allowed here, as in the period name. Only the listed punctuation is rejected,
        /// and the length must be 1 to 60.
        /// </summary>
        [ConfigurationProperty("nameRus", DefaultValue = "nameRus", IsRequired = true)]
        [StringValidator(InvalidCharacters = "~!@#$%^&*()[]{}/;'\"|\\", MinLength = 1, MaxLength = 60)]
        public string NameRus
        {
            get => (string)this["nameRus"];
            set => this["nameRus"] = value;
        }

        [ConfigurationProperty("nameEng")]
        public string NameEng
        {
            get => (string)this["nameEng"];
            set => this["nameEng"] = value;
        }

        /// <summary>
        /// StringArrayConverter turns the attribute text into a string array, and SymbolSuffixes
        /// and Fields are read the same way.
        /// </summary>
        [ConfigurationProperty("boards")]
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] Boards
        {
            get => (string[])this["boards"];
            set => this["boards"] = value;
        }

        [ConfigurationProperty("symbolSuffixes")]
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] SymbolSuffixes
        {
            get => (string[])this["symbolSuffixes"];
            set => this["symbolSuffixes"] = value;
        }


        /// <summary>
        /// A per-site attribute, separate from the section's "fields" collection, because it
        /// belongs to a different element.
        /// </summary>
        [ConfigurationProperty("fields")]
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] Fields
        {
            get => (string[])this["fields"];
            set => this["fields"] = value;
        }


        [ConfigurationProperty("officialResults", DefaultValue = false)]
        public bool OfficialResults
        {
            get => (bool)this["officialResults"];
            set => this["officialResults"] = value;
        }


        public MAReportTradingSite() { }

        /// <summary>
        /// The element name fills NameRus, and the Id key keeps its default 0 until the id
        /// attribute is read.
        /// </summary>
        public MAReportTradingSite(string elementName)
        {
            NameRus = elementName;
        }

        public string GetName(Language language)
            => language != Language.Ru ? NameEng : NameRus;
    }

    [ConfigurationCollection(typeof(MAReportTradingSite), AddItemName = "site",
        CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class MAReportTradingSiteCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
            => new MAReportTradingSite();

        protected override ConfigurationElement CreateNewElement(string elementName)
            => new MAReportTradingSite(elementName);

        protected override object GetElementKey(ConfigurationElement element)
            => ((MAReportTradingSite)element).Id;

        public override ConfigurationElementCollectionType CollectionType
            => ConfigurationElementCollectionType.BasicMap;

        /// <summary>
        /// Must match the AddItemName "site" above, or BasicMap parsing will not recognise child
        /// elements.
        /// </summary>
        protected override string ElementName { get { return "site"; } }

        /// <summary>
        /// Works by position. The setter removes any element already there and then inserts at the
        /// same index.
        /// </summary>
        public MAReportTradingSite this[int index]
        {
            get => (MAReportTradingSite)BaseGet(index);
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }
    }


    /// <summary>
    /// Field definitions come from the "fields" collection, and CommonFields is a plain attribute
    /// on the section itself, converted into a string array.
    /// </summary>
    public class MarketActivityReportSection : ConfigurationSection
    {
        [ConfigurationProperty("fields")]
        public MAReportFieldCollection Fields
        {
            get => (MAReportFieldCollection)this["fields"];
            set => this["fields"] = value;
        }

        [ConfigurationProperty("tradingSites")]
        public MAReportTradingSiteCollection TradingSites
        {
            get => (MAReportTradingSiteCollection)this["tradingSites"];
            set => this["tradingSites"] = value;
        }

        [ConfigurationProperty("periods")]
        public MAReportPeriodCollection Periods
        {
            get => (MAReportPeriodCollection)this["periods"];
            set => this["periods"] = value;
        }

        [ConfigurationProperty("commonFields")]
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] CommonFields
        {
            get => (string[])this["commonFields"];
            set => this["commonFields"] = value;
        }
    }
}
