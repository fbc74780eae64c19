/*
 * Type inspection helpers: element-type lookup for arrays and generic sequences, readable generic
 * type names with and without a VBA name mapping, and checks for enum, nullable, date and
 * fractional types.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class TypeExtensions
    {

        /// <summary>
        /// Takes the first generic argument if there is one, else the array element type, so
        /// List&lt;int&gt; and int[] give int, Dictionary&lt;K,V&gt; gives K and a plain
        /// non-generic class gives null.
        /// </summary>
        public static Type GetEnumerableType(this Type type)
        {
            return type.GetGenericArguments().HasAny() ? type.GetGenericArguments()[0] : type.GetElementType();
        }

        /// <summary>
        /// Maps CLR types to VBA type names; any type not listed keeps its CLR name.
        /// </summary>
        private static Dictionary<Type, string> typeMappingsToVba = new Dictionary<Type, string>
        {
            {typeof(byte), "Byte"},
            {typeof(short), "Integer"},
            {typeof(int), "Long"},
            {typeof(long), "LongLong"},
            {typeof(float), "Single"},
            {typeof(double), "Double"},
            {typeof(string), "String"},
            {typeof(bool), "Boolean"},
            {typeof(DateTime), "Date"},
            {typeof(object), "Variant"}
        };

        public static string ToGenericStringVba(this Type type)
        {
            var resultName = GetTypeNameVba(type);
            if (IsIEnumerable(type) || type.IsArray)
            {
                // For IEnumerable<T>, the generic argument gives the element type, so
                // IEnumerable<int> becomes "Long[]". An array of int becomes "Long[]".
                resultName = GetTypeNameVba(type.GetEnumerableType()) + "[]";
            }

            var genericArgs = type.GetGenericArguments();
            if (!genericArgs.HasAny())
                return resultName;

            var num = resultName.IndexOf('`');
            if (num < 0)
                return resultName;

            // Argument names are CLR names, not VBA ones, so Dictionary<string,int> becomes
            // "Dictionary<String, Int32>".
            return resultName.Substring(0, num) + "<" + @genericArgs.Select(v => v.Name).Join(", ") + ">";

            string GetTypeNameVba(Type innerType)
                => innerType != null
                    ? typeMappingsToVba.ContainsKey(innerType) ? typeMappingsToVba[innerType] : innerType.Name
                    : null;

        }

        public static string ToGenericString(this Type type)
        {
            var genericArgs = type.GetGenericArguments();
            if (!genericArgs.HasAny())
                return type.Name;

            var num = type.Name.IndexOf('`');
            // If a nested type inside a generic has no backtick in its name, the plain name is returned.
            if (num < 0)
                return type.Name;
            // Arguments use their simple names, so List<int> gives "List<Int32>" but
            // List<List<int>> gives "List<List`1>".
            return type.Name.Substring(0, num) + "<" + @genericArgs.Select(v => v.Name).Join(", ") + ">";
        }


        /// <summary>
        /// Arrays give their element type and IEnumerable&lt;T&gt; itself gives T. Other types use
        /// the first IEnumerable&lt;T&gt; interface that GetInterfaces returns, so List&lt;int&gt;
        /// gives int and string gives char; a type with none gives null.
        /// </summary>
        public static Type GetTypeOfEnumerableElement(this Type type)
        {
            return type.IsArray ?
                type.GetElementType() :
                type.IsIEnumerable() ?
                    type.GetGenericArguments()[0] :
                    type.GetInterfaces()
                        .Where(t => t.IsIEnumerable())
                        .Select(t => t.GenericTypeArguments[0])
                        .FirstOrDefault();
        }

        public static bool IsIEnumerable(this Type type)
        {
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>);
        }

        public static bool IsNullableType(this Type type)
        {
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// outType returns the enum type itself or the underlying type of a nullable, so DayOfWeek?
        /// gives true with DayOfWeek, and int? gives false with int.
        /// </summary>
        public static bool IsEnumType(this Type type, out Type outType)
        {
            outType = type;
            if (type == null) 
                return false;

            if (type.IsEnum) 
                return true;

            if (!IsNullableType(type)) 
                return false;
            outType = type.GetGenericArguments().First();
            return outType.IsEnum;

        }

        public static bool IsDate(this Type type)
        {
            return type == typeof(DateTime?) || type == typeof(DateTime);
        }
        /// <summary>
        /// Lists the fractional types directly, including their nullable forms.
        /// </summary>
        public static bool HasDecimals(this Type type)
        {
            return type == typeof(double) || type == typeof(double?)
                || type == typeof(decimal) || type == typeof(decimal?)
                || type == typeof(float) || type == typeof(float?);
        }


    }

}
