/*
 * Reads the repeated field elements of a configuration section into MAReportField objects keyed by
 * their Code, creating each element through the factory methods below.
 */
using System.Configuration;

namespace RennoTra.Configuration
{
    /// <summary>
    /// Поля отчета о рыночной активности, по ключу - коду поля; элементы записываются как field.
    /// </summary>
    [ConfigurationCollection(typeof(MAReportField), AddItemName = "field",
        CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class MAReportFieldCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Called by the configuration system for each field element it reads.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
            => new MAReportField();

        /// <summary>
        /// Passes the element name on to MAReportField's own constructor.
        /// </summary>
        protected override ConfigurationElement CreateNewElement(string elementName)
            => new MAReportField(elementName);

        /// <summary>
        /// Code is the key, so fields are told apart by it alone, and two elements with one code
        /// share a key.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
            => ((MAReportField)element).Code;

        /// <summary>
        /// BasicMap means the elements are written directly under the element name, with no add,
        /// remove or clear tags.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
            => ConfigurationElementCollectionType.BasicMap;

        protected override string ElementName { get { return "field"; } }

        /// <summary>
        /// Gets the element at its position among the elements read.
        /// </summary>
        public MAReportField this[int index] => (MAReportField)BaseGet(index);
    }
}
