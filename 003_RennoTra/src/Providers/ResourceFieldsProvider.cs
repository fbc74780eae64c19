/*
 * Reads JSON resources named after a type's short Name and deserializes them, caching the
 * GetFields results in a static dictionary shared by every instance. GetFields builds a List of
 * the requested type and, for BaseColumns types, fills in missing ordering and default flags
 * before caching. GetObject deserializes the resource as a single object; it reads the cache but
 * never adds to it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RennoTra.Models;
using Newtonsoft.Json;

namespace RennoTra.Providers
{
    public class ResourceFieldsProvider : IResourceFieldsProvider
    {
        private static readonly ConcurrentDictionary<Type, object> _fields = new ConcurrentDictionary<Type, object>();
        
        public bool ContainsObject<T>()
        {
            return TryGetResource(typeof(T), out _);
        }

        public bool ContainsObject(Type t)
        {
            return TryGetResource(t, out _);
        }

        public IEnumerable<T> GetFields<T>()
        {
            return GetFields(typeof(T)).Cast<T>();
        }

        public IEnumerable<object> GetFields(Type type)
        {
            if (_fields.TryGetValue(type, out var fields))
            {
                // The cached path returns the stored list itself, while the first call returns a
                // copy; the element objects are shared in both cases.
                return fields as IEnumerable<object>;
            }
            if (!TryGetResource(type, out var bytes))
            {
                throw new ApplicationException("Could not get resource " + type.Name);
            }
            
            var result = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), typeof(List<>).MakeGenericType(type));
            if (typeof(BaseColumns).IsAssignableFrom(type))
            {
                var resultCast = ((IEnumerable) result).Cast<BaseColumns>().ToList();
                // Order is assigned from list position only when no column has one; if even one
                // column has an Order, the null ones stay null.
                if (resultCast.All(v => !v.Order.HasValue))
                {
                    resultCast.ForEach((v, i) => v.Order = i);
                }
                if (!resultCast.Any(v => v.IsDefault))
                {
                    // When no column is marked default, the ten lowest Order values become
                    // default; for 15 columns numbered 0 to 14, that marks 0 through 9.
                    resultCast.OrderBy(v => v.Order).Take(10).ForEach(v => v.IsDefault = true);
                }
            }
            // If another thread cached this type first, TryAdd keeps that value, and this call
            // still returns its own result.
            _fields.TryAdd(type, result);
            return ((IEnumerable)result).Cast<object>().ToList();
        }

        public T GetObject<T>() where T: class
        {
            var type = typeof(T);
            if (_fields.TryGetValue(type, out var fields))
            {
                return fields as T;
            }
            if (!TryGetResource(type, out var bytes))
            {
                throw new ApplicationException("Could not get resource " + type.Name);
            }
            
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
        }

        private static bool TryGetResource(Type type, out byte[] bytes)
        {
            bytes = null;
            // The lookup uses Type.Name without the namespace, so types with the same name map to
            // the same resource; a resource that is not a byte array counts as missing.
            if (ResourceData.ResourceManager.GetObject(type.Name, ResourceData.Culture) is byte[] data)
            {
                bytes = data;
                return true;
            }
            return false;
        }

        public byte[] GetBinary(string resName)
        {
            if (ResourceData.ResourceManager.GetObject(resName, ResourceData.Culture) is byte[] data)
            {
                return data;
            }
            throw new ApplicationException("Could not get resource " + resName);
        }
    }
}
