/*
 * Performs a left outer join of two object sequences by reflection and maps property types to
 * column types. The join looks up the key properties on both types, chooses a common key type for
 * each column and indexes the right items by a Tuple key. It then generates a new type whose
 * properties are prefixed with each side's name. For each left item it yields one new instance per
 * matching right item, or a single instance holding only left values. A name map filled while the
 * type is generated tells CreateObject which side and source property fill each generated
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common;


namespace RennoTra.Common
{
    internal static class TableResultHelper
    {
        /// <summary>
        /// leftColumns and rightColumns are the paired join keys. leftTypeColumns and
        /// rightTypeColumns choose which properties appear in the result. The right dictionary is
        /// built here, eagerly, but the left rows are produced lazily as the result is enumerated.
        /// </summary>
        public static IEnumerable<object> LeftJoinByObject(
            this IEnumerable<object> leftSource, 
            IEnumerable<object> rightSource, 
            Type leftType, 
            Type rightType, 
            List<string> leftTypeColumns,
            List<string> rightTypeColumns,
            string leftName, 
            string rightName,
            string[] leftColumns,
            string[] rightColumns)
        {
            if (leftType == null || rightType == null)
                return leftSource;
            // GetValueOrDefault gives null for an unknown name, so the checks below report the
            // first missing column by its position.
            var selectedProperitesLeft = leftColumns.Select(c => leftType.GetPropertiesDict().GetValueOrDefault(c)).ToList();
            var selectedProperitesRight = rightColumns.Select(c => rightType.GetPropertiesDict().GetValueOrDefault(c)).ToList();
            if(selectedProperitesLeft.Contains(null))
                throw new ArgumentException($"В левой таблице не найдена колонка \"{leftColumns[selectedProperitesLeft.IndexOf(null)]}\"");
            if (selectedProperitesRight.Contains(null))
                throw new ArgumentException($"В правой таблице не найдена колонка \"{rightColumns[selectedProperitesRight.IndexOf(null)]}\"");
            if (selectedProperitesLeft.Count != selectedProperitesRight.Count)
                throw new ArgumentException($"Количество колонок для соединения должно совпадать");
            var columnsCount = selectedProperitesLeft.Count;

            // Filled by CreateNewType at the next steps and only read afterwards. It maps each
            // generated property name to its source property and side.
            var propertiesDict = new Dictionary<string, (string Name, Side Side)>();
            var leftProperties = leftType.GetPropertiesDict();
            var rightProperties = rightType.GetPropertiesDict();
            var newType = CreateNewType();
            var keyTypeArgs = GetKeyTypeArgs(selectedProperitesLeft, selectedProperitesRight);
            // Tuple`N implements value equality and hashing, so two keys built from equal values
            // match in the dictionary. For example, two join columns give Tuple<T1,T2>.
            var keyType = Type.GetType($"System.Tuple`{columnsCount}").MakeGenericType(keyTypeArgs);
            var dictRight = CreateRightDictionary();


            return leftSource.SelectMany(left =>
            {
                var key = CreateKey(left, true, columnsCount, selectedProperitesLeft, selectedProperitesRight, keyTypeArgs, keyType);
                // With no match the empty list becomes a single null through DefaultIfEmpty, so
                // the left item is still emitted with its right properties at their defaults.
                var rightMatches = dictRight.ContainsKey(key) ? dictRight[key] : new List<object>();
                return rightMatches.DefaultIfEmpty().Select(right =>
                    CreateObject(left, right, leftProperties, rightProperties, propertiesDict, newType));
            });

            // Right items with equal keys are grouped in source order, so one left item yields one
            // result per duplicate right item.
            Dictionary<object, List<object>> CreateRightDictionary()
            {
                var dict = new Dictionary<object, List<object>>();
                foreach (var right in rightSource)
                {
                    var key = CreateKey(right, false, columnsCount, selectedProperitesLeft, selectedProperitesRight, keyTypeArgs, keyType);
                    if (dict.ContainsKey(key))
                        dict[key].Add(right);
                    else
                        dict[key] = new List<object> { right };
                }
                return dict;
            }

            // Left properties are added before right ones. Each name passes through
            // GeneratePropertyName, which records it in propertiesDict as a side effect.
            Type CreateNewType()
            {
                var leftTypeColumnsSet = new HashSet<string>(leftTypeColumns);
                var rightTypeColumnsSet = new HashSet<string>(rightTypeColumns);
                return global::Common.TypeFactory.CreateType(leftProperties.Values.Where(p => leftTypeColumnsSet.Contains(p.Name))
                    .Select(p => (GeneratePropertyName(leftName, p.Name, Side.Left, propertiesDict), p.PropertyType)).Concat(
                    rightProperties.Values.Where(p => rightTypeColumnsSet.Contains(p.Name))
                        .Select(p => (GeneratePropertyName(rightName, p.Name, Side.Right, propertiesDict), p.PropertyType))), "joined_" + leftName + "_and_" + rightName);
            }
        }

        /// <summary>
        /// Reads the join values from the object on the given side and packs them into an instance
        /// of keyType.
        /// </summary>
        private static object CreateKey(
            object obj,
            bool isFromLeft,
            int columnsCount,
            List<PropertyInfo> selectedProperitesLeft,
            List<PropertyInfo> selectedProperitesRight,
            Type[] keyTypeArgs,
            Type keyType)
        {
            var values = new object[columnsCount];
            for (int i = 0; i < columnsCount; i++)
            {
                var value = isFromLeft
                    ? selectedProperitesLeft[i].GetValue(obj, null)
                    : selectedProperitesRight[i].GetValue(obj, null);
                var valueType = value?.GetType();
                // A value whose type differs from the key argument is converted with ToString. For
                // example, a key argument of string turns an int 7 into "7", which then equals a
                // right-side "7". Null values are kept as they are.
                values[i] = value == null || valueType == keyTypeArgs[i] || valueType == Nullable.GetUnderlyingType(keyTypeArgs[i])
                    ? value
                    : value.ToString();
            }
            return Activator.CreateInstance(keyType, values);
        }

        /// <summary>
        /// When both sides of a join column share a type, that type is the key argument. Otherwise
        /// string is used and both values compare as text. For example, int against long gives
        /// string, and so does int? against int.
        /// </summary>
        private static Type[] GetKeyTypeArgs(
            List<PropertyInfo> selectedProperitesLeft,
            List<PropertyInfo> selectedProperitesRight)
        {
            var columnsCount = selectedProperitesLeft.Count;
            var arr = new Type[columnsCount];
            for (int i = 0; i < columnsCount; i++)
            {
                var leftType = selectedProperitesLeft[i].PropertyType;
                var rightType = selectedProperitesRight[i].PropertyType;
                arr[i] = (leftType == rightType) ? leftType : typeof(string);
            }
            return arr;
        }

        /// <summary>
        /// Produces "Orders.Id" for class Orders and property Id. If that name is already taken,
        /// for instance when both tables share a name, it uses "Orders_1.Id". A third clash makes
        /// Add throw.
        /// </summary>
        private static string GeneratePropertyName(string className, string name, Side side, Dictionary<string, (string Name, Side Side)> propertiesDict)
        {
            string newPropertyName = className + '.' + name;
            if (propertiesDict.ContainsKey(newPropertyName))
                newPropertyName = className + "_1." + name;
            propertiesDict.Add(newPropertyName, (name, side));
            return newPropertyName;
        }

        /// <summary>
        /// Creates an empty instance of the joined type and copies each generated property from the
        /// side recorded in propertiesDict. When the right object is null, the right-side
        /// properties keep their defaults.
        /// </summary>
        private static object CreateObject(
            object leftObject, 
            object rightObject, 
            Dictionary<string, PropertyInfo> leftProperties, 
            Dictionary<string, PropertyInfo> rightProperties,
            Dictionary<string, (string Name, Side Side)> propertiesDict,
            Type newType)
        {
            var newObject = Activator.CreateInstance(newType);
            foreach (var property in newType.GetProperties())
            {
                if (propertiesDict.TryGetValue(property.Name, out var tuple))
                {
                    var (propertyName, side) = tuple;
                    
                    if (leftObject != null && side == Side.Left && leftProperties.ContainsKey(propertyName))
                        property.SetValue(newObject, leftObject.GetPropertyValue(propertyName));
                    if (rightObject != null && side == Side.Right && rightProperties.ContainsKey(propertyName))
                        property.SetValue(newObject, rightObject.GetPropertyValue(propertyName));
                }
            }
            return newObject;
        }

        public static TableColumnType TypeToTableColumnType(this PropertyInfo propertyInfo)
        {
            // Unwraps Nullable<T>, so int? maps to Int32. The ?? fallback keeps the declared type
            // when it is not a Nullable<T>.
            var t = propertyInfo.IsNullable()
                ? Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType
                : propertyInfo.PropertyType;

            if (t == typeof(byte)) return TableColumnType.Byte;
            if (t == typeof(sbyte)) return TableColumnType.SByte;
            if (t == typeof(int)) return TableColumnType.Int32;
            if (t == typeof(long)) return TableColumnType.Int64;
            if (t == typeof(uint)) return TableColumnType.UInt32;
            if (t == typeof(ulong)) return TableColumnType.UInt64;
            if (t == typeof(float)) return TableColumnType.Single;
            if (t == typeof(double)) return TableColumnType.Double;
            if (t == typeof(bool)) return TableColumnType.Bool;
            if (t == typeof(DateTime)) return TableColumnType.DateTime;
            if (t == typeof(decimal)) return TableColumnType.Decimal;
            if (t == typeof(short)) return TableColumnType.Short;
            if (t == typeof(ushort)) return TableColumnType.UShort;
            if (t == typeof(Guid)) return TableColumnType.Guid;
            // String is tested before the enumerable check because string implements IEnumerable
            // and would otherwise be taken for a nested table.
            if (t == typeof(string)) return TableColumnType.String;
            // int[] maps to Array. List<T>, object arrays and other enumerables map to
            // TableResult. Any type not matched above falls back to String.
            if (t.IsIEnumerable()) return t.IsArray && !t.GetElementType().IsClass ? TableColumnType.Array : TableColumnType.TableResult;
            return TableColumnType.String;
        }

        /// <summary>
        /// True for single-dimension arrays and for any type that lists the non-generic IEnumerable
        /// among its implemented interfaces.
        /// </summary>
        private static bool IsIEnumerable(this Type type)
        {
            return type != null && (type.IsArray && type.GetArrayRank() == 1 ||
                                    (type as TypeInfo).ImplementedInterfaces.Any(v => v == typeof(System.Collections.IEnumerable)));
        }

        /// <summary>
        /// Records which source object a generated property is read from.
        /// </summary>
        private enum Side { Left, Right };
    }
}
