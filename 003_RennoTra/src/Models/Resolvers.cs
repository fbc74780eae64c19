/*
 * Deserializes saved settings JSON into a given type with Newtonsoft. Every ValueAddress<>
 * property gets NullValueHandling.Ignore, so a JSON null keeps the property's initialized default.
 * If the JSON's "Version" string is absent, cannot be parsed, or is not above the threshold
 * version, a converter is added for FilterItem. For InList and NotInList conditions, this
 * converter turns commas in the string Value into semicolons before the item is bound.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace RennoTra.Models
{
    /// <summary>
    /// Пропускает значнеия, которые не вошли в список поддерживаемых значений
    /// </summary>
    public class ValueAddressContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Tests the open generic definition, so the rule applies to ValueAddress&lt;T&gt; for any
        /// T.
        /// </summary>
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(ValueAddress<>))
            {
                property.NullValueHandling = NullValueHandling.Ignore;
            }
            return property;
        }
    }

    /// <summary>
    /// Десериалзатор
    /// </summary>
    public static class JsonSettingsDeserializer
    {
        // ── Пороговая версия ──
        static readonly Version _threshold = new Version("2.25.1229.5");
        static readonly Regex _versionRegex =
            new Regex(@"""Version""\s*:\s*""([^""]+)""", RegexOptions.Compiled);

        /// <summary>
        /// A new JsonSerializerSettings object is built on each call, so a converter added here
        /// affects only this one deserialization.
        /// </summary>
        public static object Deserialize(string json, Type t)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new ValueAddressContractResolver()
            };

            // ── проверяем, нужен ли фикс ──
            bool needFilterFix = NeedsFilterFix(json);
            var filterFix = needFilterFix ? new FilterItemValueFixConverter() : null;
            if (needFilterFix) settings.Converters.Add(filterFix);

            return JsonConvert.DeserializeObject(json, t, settings);
        }

        /// <summary>
        /// Возвращает true, если версия ≤ порога (нужен фикс)
        /// и false, если версия выше → сразу стандартный десериализатор
        /// </summary>
        static bool NeedsFilterFix(string json)
        {
            // The regex takes the first "Version" key anywhere in the text, including nested
            // objects. For example, "2.25.1229.5" equals the threshold and gets the fix, while
            // "2.25.1230.0" does not. "2.25" parses with undefined build and revision parts,
            // compares below the threshold, and so gets the fix.
            Match m = _versionRegex.Match(json ?? "");
            // если версия отсутствует или нераспознана → так же выполняем фикс
            if (!m.Success || !Version.TryParse(m.Groups[1].Value, out Version ver))
                return true;

            return ver <= _threshold;          // выполняем фикс, если версия не новее порога
        }

        // Конвертер, исправляющий Value только для InList / NotInList
        sealed class FilterItemValueFixConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) =>
                objectType == typeof(FilterItem);

            public override object ReadJson(JsonReader r, Type t, object v, JsonSerializer s)
            {
                if (r.TokenType == JsonToken.Null)
                    return null;
                // Loads the whole object first, so Condition can be checked before Value whatever
                // order they appear in.
                JObject jo = JObject.Load(r);
                JToken condTok = jo.GetValue("Condition", StringComparison.OrdinalIgnoreCase);

                if (condTok != null && IsTarget(condTok))
                {
                    JToken valTok = jo.GetValue("Value", StringComparison.OrdinalIgnoreCase);
                    // Only string values are rewritten: "A,B,C" becomes "A;B;C", while arrays,
                    // numbers and null Values pass through unchanged.
                    if (valTok != null && valTok.Type == JTokenType.String)
                        jo["Value"] = ((string)valTok).Replace(",", ";");
                }

                // The converter takes itself out before binding; otherwise ToObject<FilterItem>
                // would call this ReadJson again and recurse without end. The finally block
                // restores it for the next FilterItem.
                s.Converters.Remove(this);
                try { return jo.ToObject<FilterItem>(s); }
                finally { s.Converters.Add(this); }
            }

            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) =>
                s.Serialize(w, v);

            private static bool IsTarget(JToken c)
            {
                // Condition may arrive either as the enum's number or as its name, so both forms
                // are checked.
                if (c.Type == JTokenType.Integer)
                {
                    int val = c.Value<int>();
                    return val == (int)FilterConditions.InList ||
                           val == (int)FilterConditions.NotInList;
                }
                // Any non-integer token is compared by its text, with quotes and spaces trimmed,
                // against the two enum member names.
                string name = (c.ToString() ?? "").Trim('"', ' ');
                return name.EqualsInvariant(nameof(FilterConditions.InList)) ||
                       name.EqualsInvariant(nameof(FilterConditions.NotInList));
            }
        }
    }
}
