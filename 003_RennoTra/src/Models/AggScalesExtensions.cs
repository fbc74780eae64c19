/*
 * Copies aggregated rating scale values onto a fields object by reflection. AssignTo indexes the
 * scales by scale code (ToDictionary throws on a duplicate code), then passes each value to
 * Assign, which writes it only if the property dictionary has that name.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Rating;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoTra.Models
{
    public static class AggScalesExtensions
    {
        public static void AssignTo<T>(this IEnumerable<AggScale> aggScales, T aggFields)
            where T: IFields
        {
            var aggScalesDict = aggScales.ToDictionary(scale => scale.scale);
            Dictionary<string, PropertyInfo> properties = typeof(T).GetPropertiesDict();
            // Each kind maps to one scale and two properties. For example, "10" reads scale
            // "AGG_10" into agg_l10 and agg_n10, and a missing scale writes null to both.
            var aggTypes = new List<string> { "5", "10", "12", "26" };
            foreach (string type in aggTypes)
            {
                AggScale s = aggScalesDict.GetValueOrDefault("AGG_" + type);
                aggFields.Assign("agg_l" + type, s?.value_l, properties);
                aggFields.Assign("agg_n" + type, s?.value_n, properties);
            }
        }

        private static void Assign<T>(this T aggFields, String key, Object value, Dictionary<String, PropertyInfo> properties)
             where T: IFields
        {
            if (!properties.ContainsKey(key)) return;
            properties[key].SetValue(aggFields, value);
        }
    }
}
