/*
 * Defines a report period configuration element and a BasicMap collection of such elements, read
 * from "period" tags and keyed by Id. Each period carries Russian and English names and a required
 * day count. GetName picks the name for a language.
 */
using RennoTra.Models;
using System.Configuration;

namespace RennoTra.Configuration
{
    public class MAReportPeriod : ConfigurationElement
    {
        [ConfigurationProperty("id", DefaultValue = 0, IsRequired = true, IsKey = true)]
        public int Id
        {
            get => (int)this["id"];
            set => this["id"] = value;
        }

        /// <summary>
        /// Unlike the field code, this name may contain spaces, because a space is not in this
        /// validator's invalid list.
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

        [ConfigurationProperty("days", DefaultValue = 0, IsRequired = true)]
        public int Days
        {
            get => (int)this["days"];
            set => this["days"] = value;
        }

        public MAReportPeriod() { }

        /// <summary>
        /// Unlike MAReportField, the element name goes into NameRus, not into the key. Id stays at
        /// its default 0 until the id attribute is read.
        /// </summary>
        public MAReportPeriod(string elementName)
        {
            NameRus = elementName;
        }

        public string GetName(Language language)
            => language != Language.Ru ? NameEng : NameRus;
    }

    [ConfigurationCollection(typeof(MAReportPeriod), AddItemName = "period",
        CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class MAReportPeriodCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
            => new MAReportPeriod();

        protected override ConfigurationElement CreateNewElement(string elementName)
            => new MAReportPeriod(elementName);

        /// <summary>
        /// Keys are the numeric Id, so two periods with the same id share one key.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
            => ((MAReportPeriod)element).Id;

        public override ConfigurationElementCollectionType CollectionType
            => ConfigurationElementCollectionType.BasicMap;

        /// <summary>
        /// Must match AddItemName, because a BasicMap collection recognises its child elements by
        /// this tag.
        /// </summary>
        protected override string ElementName { get { return "period"; } }

        /// <summary>
        /// Indexes by position, not by Id. The setter removes any element at that position and
        /// inserts the new one in its place, so the order is kept.
        /// </summary>
        public MAReportPeriod this[int index]
        {
            get => (MAReportPeriod)BaseGet(index);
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
}
