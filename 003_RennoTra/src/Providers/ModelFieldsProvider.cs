/*
 * Builds column definitions for a model type from its public properties, then merges in display
 * names from an embedded resource that is loaded once per instance. GetAll collects the names of
 * properties marked with ProviderIgnoreAttribute, turns every other property into a definition,
 * and then overlays the resource entries for each class in the type's inheritance chain that comes
 * from the assembly of IFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class ModelFieldsProvider : IModelFieldsProvider
    {
        public ModelFieldsProvider(IResourceFieldsProvider resourceFieldsProvider)
        {
            // Flattens the resource, which is shaped namespace to class to field to name, into one
            // map keyed by full class name. For namespace key A and class key B the key is
            // Efir.DataHub.Models.Models.A.B, which GetAll matches against Type.FullName.
            _modelsFields = new Lazy<Dictionary<string, Dictionary<string, GenericColumnDefinition>>>(() =>
                resourceFieldsProvider.GetObject<ModelsFields>()
                    .SelectMany
                    (
                        ns => ns.Value
                            .Select
                            (
                                cls => (ns: "Efir.DataHub.Models.Models." + ns.Key + "." + cls.Key,
                                               fields: ToGenericColumnDict(cls.Value))
                            )
                    )
                    .ToDictionaryInvariant(v => v.ns, v => v.fields));
        }
        
        public Dictionary<string, GenericColumnDefinition> GetFields<T>()
        {
            return GetAll(typeof(T));
        }

        public IEnumerable<GenericColumnDefinition> GetFields(Type t)
        {
            return GetAll(t).Values;
        }
        
        private Dictionary<string, GenericColumnDefinition> GetAll(Type t)
        {
            // Ignored names are taken from the type and from all its interfaces, so marking an
            // interface property hides it from every implementing model, including fields that
            // only the resource would add.
            var ignored = t.GetInterfaces()
                .SelectMany(v => v.GetProperties()
                    .Where(p => p.HasAttribute<ProviderIgnoreAttribute>()).Select(p => p.Name))
                .Concat(t.GetProperties().Where(p => p.HasAttribute<ProviderIgnoreAttribute>()).Select(p => p.Name))
                .ToHashSetInvariant();
            
            // NameRus falls back to the property name when there is no DescriptionAttribute;
            // ColumnType is set only here and never for fields that come only from the resource.
            var result = t.GetPropertiesDict()
                .WithoutPagingBase()
                .Where(v => !ignored.Contains(v.Key))
                .ToDictionaryInvariant(
                    key => key.Key,
                    item => new GenericColumnDefinition()
                    {
                        Code = item.Key,
                        NameRus = (Attribute.GetCustomAttribute(item.Value,
                            typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute)?.Description ?? item.Key,
                        ColumnType = item.Value.PropertyType
                    });

            // The chain is walked from the most derived type upward and each level overwrites
            // names, so when several levels list the same field, the name from the most basic
            // level stays.
            foreach (var type in GetBaseEfirTypes(t))
            {
                if (_modelsFields.Value.TryGetValue(type.FullName, out var modelFields))
                {
                    UpdateFieldsDict(result, modelFields, ignored);
                }
            }

            return result;
        }

        private static IEnumerable<Type> GetBaseEfirTypes(Type t)
        {
            if (t == null)
            {
                yield break;
            }
            // Types outside that assembly are not yielded, but the recursion still continues
            // through their base types.
            if (t.Assembly == typeof(IFields).Assembly)
            {
                yield return t;
            }
            foreach (var baseType in GetBaseEfirTypes(t.BaseType))
            {
                yield return baseType;
            }
        }

        private static void UpdateFieldsDict(Dictionary<string, GenericColumnDefinition> target,
            Dictionary<string, GenericColumnDefinition> source, HashSet<string> ignored)
        {
            source.Where(NotPagingBase).ForEach(v =>
            {
                if (!ignored.Contains(v.Key))
                {
                    // Existing definitions keep their ColumnType and only take the resource name;
                    // new entries are added through CreateDeepClone rather than as the cached
                    // object itself.
                    if (target.TryGetValue(v.Key, out var existing))
                        existing.NameRus = v.Value.NameRus;
                    else
                        target[v.Key] = v.Value.CreateDeepClone();
                }
            });
        }

        private static Dictionary<string, GenericColumnDefinition> ToGenericColumnDict(Dictionary<string, string> stringDict)
        {
            return stringDict.Where(NotPagingBase).ToDictionaryInvariant(fld => fld.Key, fld => new GenericColumnDefinition()
            {
                Code = fld.Key, 
                NameRus = fld.Value
            });
        }

        private static bool NotPagingBase<T>(KeyValuePair<string, T> kvp)
        {
            // rn and counter are dropped both from the flattened resource map and again when
            // entries are merged.
            return kvp.Key != "rn" && kvp.Key != "counter";
        }
        
        private readonly Lazy<Dictionary<string, Dictionary<string, GenericColumnDefinition>>> _modelsFields;

        private class ModelsFields : Dictionary<string, Dictionary<string, Dictionary<string, string>>> { }
    }
}
