/*
 * Maps one report-field configuration element, keyed by its code attribute, to typed properties:
 * the code, Russian and English names, two bool flags and a null-value string. GetName picks the
 * name for a language.
 */
using RennoTra.Models;
using System.Configuration;

namespace RennoTra.Configuration
{
    public class MAReportField : ConfigurationElement
    {
        /// <summary>
        /// Code is the element key. The validator takes 1 to 60 characters and rejects a space and
        /// each listed punctuation mark. The default "code" passes these checks.
        /// </summary>
        [ConfigurationProperty("code", DefaultValue = "code", IsRequired = true, IsKey = true)]
        [StringValidator(InvalidCharacters = " ~!@#$%^&*()[]{}/;'\"|\\", MinLength = 1, MaxLength = 60)]
        public string Code
        {
            get => (string)this["code"];
            set => this["code"] = value;
        }

        [ConfigurationProperty("nameRus")]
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

        [ConfigurationProperty("atReportDate", DefaultValue = false)]
        public bool AtReportDate
        {
            get => (bool)this["atReportDate"];
            set => this["atReportDate"] = value;
        }

        [ConfigurationProperty("forPeriod", DefaultValue = false)]
        public bool ForPeriod
        {
            get => (bool)this["forPeriod"];
            set => this["forPeriod"] = value;
        }

        [ConfigurationProperty("nullValue", DefaultValue = null)]
        public string NullValue
        {
            get => (string)this["nullValue"];
            set => this["nullValue"] = value;
        }

        public MAReportField()
        {
        }

        /// <summary>
        /// Stores the element name as Code, so the key is set as soon as the element is created.
        /// </summary>
        public MAReportField(string elementName)
        {
            Code = elementName;
        }

        /// <summary>
        /// Only Language.Ru gets NameRus. Every other value, including any added later, gets
        /// NameEng.
        /// </summary>
        public string GetName(Language language)
            => language != Language.Ru ? NameEng : NameRus;
    }
}
