using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Common.TableExtensions
{
	/// <summary>
	/// Читает разметку колонок моделей: атрибуты <see cref="ExcelColumnAttribute"/> их свойств
	/// </summary>
	public static class ExcelTableReader
	{
		/// <summary>
		/// Имя свойства (без учёта регистра) → атрибут колонки с заполненным
		/// <see cref="ExcelColumnAttribute.Property"/>; у свойств без атрибута значение null
		/// </summary>
		public static Dictionary<string, ExcelColumnAttribute> GetNameToCaptionMap(this IEnumerable<PropertyInfo> properties)
		{
			var map = new Dictionary<string, ExcelColumnAttribute>(StringComparer.OrdinalIgnoreCase);
			foreach (var property in properties)
			{
				if (map.ContainsKey(property.Name))
					continue;
				var attribute = property.GetCustomAttribute<ExcelColumnAttribute>();
				if (attribute != null)
					attribute.Property = property;
				map.Add(property.Name, attribute);
			}
			return map;
		}

		public static Dictionary<string, ExcelColumnAttribute> GetNameToCaptionMap(Type type)
			=> type.GetProperties().GetNameToCaptionMap();

		public static Dictionary<string, ExcelColumnAttribute> GetNameToCaptionMap<T>()
			=> GetNameToCaptionMap(typeof(T));

		/// <summary>
		/// Колонки модели по порядку их номеров: имя свойства → (свойство, атрибут колонки), только
		/// свойства с <see cref="ExcelColumnAttribute"/>
		/// </summary>
		public static Dictionary<string, KeyValuePair<PropertyInfo, ExcelColumnAttribute>> CreateMap<T>()
			=> GetNameToCaptionMap<T>()
				.Where(v => v.Value != null)
				.OrderBy(v => v.Value.Number)
				.ToDictionary(v => v.Key, v => new KeyValuePair<PropertyInfo, ExcelColumnAttribute>(v.Value.Property, v.Value), StringComparer.OrdinalIgnoreCase);
	}
}
