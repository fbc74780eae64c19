/*
 * A property counts as nullable when its type is a class or a Nullable<T>.
 */
using System.Reflection;

namespace System
{
    public static class PropertyInfoExtensions
    {
        public static bool IsNullable(this PropertyInfo prop) =>
            prop.PropertyType.IsClass || prop.PropertyType.IsNullableType();
    }
}
