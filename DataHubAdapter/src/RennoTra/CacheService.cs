/*
 * Builds cache keys for adapter methods from each request object's public property values, under a
 * prefix taken from the type and method name. On first use it scans the public methods of this
 * assembly's exported types for CacheableAttribute and stores per-method options, including
 * property names to leave out of the key, in a shared dictionary. GetOptions and GetCallerInfo
 * read that dictionary, and MakeKey uses the options it finds or falls back to a prefix-only set
 * that keys on every property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DataHubAdapter;
using BondCalculator.AccruedInterest.Models;
using Newtonsoft.Json;
using Efir.DataHub.Models;
using System.Runtime.CompilerServices;

namespace RennoTra
{
    public static class CacheService
    {
        /// <summary>
        /// Filled once, on first read, by LoadMethodsInfo. Null until then, so both readers check
        /// it before use.
        /// </summary>
        private static Dictionary<MethodInfo, CacheableOptions> _cacheable;

        internal static CacheableOptions GetOptions(Type t, string methodName)
        {
            if (_cacheable is null)
            {
                LoadMethodsInfo();
            }

            // Type.GetMethod finds public methods only, so a non-public name gets null here and no
            // options.
            var caller = t.GetMethod(methodName);
            if (!(caller is null))
            {
                // A method without CacheableAttribute is not in the map and yields null, which
                // makes callers fall back to default options.
                if (!_cacheable.ContainsKey(caller)) return null;
                return _cacheable[caller];
            }
            return null;
        }

        #region specific makeKey
        public static string MakeKey<T>(string methodName, object body, object id = null) where T : BaseAdapter
        {
            return MakeKey(typeof(T), methodName, body, id);
        }

        public static string MakeKey<T>(string methodName) where T : BaseAdapter
        {
            return GetKeyPrefix(typeof(T), methodName);
        }
        #endregion specific makeKey

        internal class KeyMap
        {
            public object IdRequest { get; set; }
            public object IdResponse { get; set; }
            public string Key { get; set; }
        }
        
        /// <summary>
        /// Without registered options the fallback has no exclusions, so every public property of
        /// body goes into the key.
        /// </summary>
        internal static string MakeKey(Type t, string methodName, object body, object id = null)
        {
            var currentOptions = GetOptions(t, methodName) ?? new CacheableOptions
            {
                KeyPrefix = GetKeyPrefix(t, methodName)
            };

            // With an id the key always has the form "prefix-id_values", even when body is null
            // and the values part is empty.
            return id is null
                ? currentOptions.MakeKey(body)
                : currentOptions.MakeKey(body, id);
        }

        internal static CacheableOptions GetCallerInfo(MethodInfo caller)
        {
            if (_cacheable is null)
            {
                LoadMethodsInfo();
            }

            _cacheable.TryGetValue(caller, out var options);

            // A method not found in the map still gets a usable prefix and name, but
            // IsCallerCacheable keeps its default of false.
            return options ?? new CacheableOptions
            {
                CallerName = caller.Name,
                KeyPrefix = GetKeyPrefix(caller.DeclaringType, caller.Name)
            };
        }

        private static string GetKeyPrefix(Type t, string methodName)
        {
            // Uses the short type name, so a type Foo with method Bar gives "Foo.Bar".
            return $"{t.Name}.{methodName}";
        }

        private static void LoadMethodsInfo()
        {
            // Dictionary keys are MethodInfo objects, so a lookup only hits when it is given the
            // same method as reflection returned here.
            _cacheable = Assembly.GetExecutingAssembly().GetExportedTypes()
                    .SelectMany(t => t.GetMethods()
                        .Where(m => m.GetCustomAttribute(typeof(CacheableAttribute)) != null)
                    ).ToDictionary(key => key, m =>
                    {
                        return new CacheableOptions()
                        {
                            IsCallerCacheable = true,
                            CallerName = m.Name,
                            RequestAll = (m.GetCustomAttribute(typeof(CacheRequestAllAttribute)) as CacheRequestAllAttribute
                                )?.RequestPropertyNames,
                            ExcludeFromKey =
                                    (m.GetCustomAttribute(typeof(CacheExcludeFromKeyAttribute)) as CacheExcludeFromKeyAttribute)
                                    ?.RequestPropertyNames,
                            KeyPrefix = GetKeyPrefix(m.DeclaringType, m.Name)
                        };
                    });
        }

        internal class CacheableOptions
        {
            public bool IsCallerCacheable { get; set; }

            public string CallerName { get; set; }

            public string[] RequestAll { get; set; }

            public string[] ExcludeFromKey { get; set; }

            public string KeyPrefix { get; set; }

            public string MakeKey(object body)
            {
                string keyValue = KeyVal(body);
                // Returns null when body is null or no property is left after filtering, so such a
                // request gets no key.
                return string.IsNullOrEmpty(keyValue) ?
                    null : $"{KeyPrefix}-{keyValue}";
            }
            public string MakeKey(object body, object id)
            {
                return $"{KeyPrefix}-{id}_{KeyVal(body)}";
            }

            private string KeyVal(object body)
            {
                // Joins the remaining property values with "_" in the order reflection returns
                // them. For example, A = 5 and B = ["x","y"] under prefix Foo.Bar give
                // "Foo.Bar-5_x,y".
                return body is null ? null
                     : string.Join("_", body.GetType().GetProperties()
                        // нет исключения ключа
                        .Where(p => ExcludeFromKey?.FirstOrDefault(e => e == p.Name) == null &&
                        // нет реквест ол
                                RequestAll?.FirstOrDefault(ra => ra == p.Name) == null)
                        .Select(v => GetArrayVal(v.GetValue(body))));
            }

            private string GetArrayVal(object value)
            {
                // A value that TryParseToStringArray turns into strings is written
                // comma-separated, and any other value uses ToString, so null stays null.
                if (value.TryParseToStringArray(out var strs))
                {
                    return string.Join(",", strs);
                }
                return value?.ToString();
            }
        }

        internal interface ICacheableResponse
        {
            string GetId();
        }
    }
}
