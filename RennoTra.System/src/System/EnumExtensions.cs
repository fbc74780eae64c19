/*
 * Reads enum values, names and [Description] texts by reflection; GetEnumItems combines them into
 * EnumItem records, with the description falling back to the member name. Both forms of
 * GetEnumItems return null when the type is not an enum.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Linq;

namespace System
{
    public static class EnumExtensions
    {
        public static IEnumerable<T> GetValues<T>() where T : struct
        {
            // Distinct drops repeated values that come from members sharing a number.
            return ((T[])Enum.GetValues(typeof(T))).Distinct();
        }

        public static string GetEnumDescription<T>(this T value)
            where T : struct
        {
            return GetEnumDescription(typeof(T), value);
        }

        public static string GetEnumDescription(this Type type, object value)
        {
            if (type == null || !type.IsEnum)
                return null;

            // value.ToString() gives the member name. A value with no single member, such as a
            // flags combination, finds no member and comes back as its ToString text.
            var memInfo = type.GetMember(value.ToString()!);
            if (memInfo.Length > 0)
            {
                var attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs.Length > 0)
                    return ((DescriptionAttribute)attrs[0]).Description;
            }

            return value.ToString();
        }

        public static IEnumerable<EnumItem<T>> GetEnumItems<T>()
            where T : struct
        {
            return typeof(T).IsEnum ?
                GetValues<T>().Select(v => new EnumItem<T>
                {
                    Val = v,
                    Descr = GetEnumDescription(v),
                    Name = Enum.GetName(typeof(T), v)
                }) :
                null;
        }

        public static IEnumerable<IEnumItem> GetEnumItems(this Type type)
        {
            return type.IsEnum ?
                Enum.GetValues(type).Cast<object>().Distinct().Select<object, IEnumItem>(v => new EnumItem<object>
                {
                    Val = v,
                    Descr = type.GetEnumDescription(v),
                    Name = Enum.GetName(type, v)
                }) :
                null;
        }
    }
}
