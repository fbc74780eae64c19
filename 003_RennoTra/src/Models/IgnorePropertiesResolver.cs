/*
 * Newtonsoft contract resolver that drops every property whose JSON name is in the given list, so
 * those properties are neither written nor read. Names are compared case-insensitively, so new
 * IgnorePropertiesResolver("id") hides a property serialized as "Id" and one serialized as "ID".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    /// <summary>
    /// Правила сериализации, с учетом фильтрации полей
    /// </summary>
    public class IgnorePropertiesResolver : DefaultContractResolver
    {
        private readonly HashSet<string> _props;

        public IgnorePropertiesResolver(params string[] propNames)
            => _props = new HashSet<string>(propNames, StringComparer.OrdinalIgnoreCase);

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            => base.CreateProperties(type, memberSerialization).Where(p => !_props.Contains(p.PropertyName)).ToList();
    }
}
