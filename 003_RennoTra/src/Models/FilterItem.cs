/*
 * A single filter condition on a named field. The values are stored as an array, and the Value
 * property also exposes them as one semicolon-separated string.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;
using RennoTra.LocalStorage;

namespace RennoTra.Models
{
    [Index(nameof(FilterList_ROWID))]
    public class FilterItem
    {
        public long FilterList_ROWID { get; set; }

        public string FieldName { get; set; }
        public FilterConditions Condition { get; set; }

        [Obsolete("Не нужно в json с версии 2.26.0218+, включить JsonIgnore через два релиза, исправить тесты DeserializeFilterSettings")]
        public string Value
        {
            // Joins with a bare ";", so ["a","b"] reads back as "a;b". The getter returns null
            // when there are no values.
            get => Values.HasAny() ? string.Join(";", Values) : null;
            set
            {
                // Setting Value is allowed only once Values is empty. Assigning it after Values is
                // filled, or twice with content, throws.
                if (Values.HasAny())
                    throw new Exception("Property Values is not empty");
                // "a; b " becomes ["a","b"] because each part is trimmed. A null string leaves
                // Values null.
                Values = value?.Split(";").Select(v => v.Trim()).ToArray();
            }
        }

        [ProviderIgnore]
        public string[] Values { get; set; }
    }
}
