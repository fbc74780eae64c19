/*
 * Turns objects into Excel-ready arrays by reading their properties through reflection. Every
 * public GetValuesArray overload for sequences delegates to one private method, which picks the
 * element type, fields and header row. GetValuesArrayWithNulls builds a similar grid but writes
 * "NULL" for null rows and null values. Captions come from ExcelTableReader's name-to-caption map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Common.TableExtensions;

namespace Common.RowExtensions
{
	public static class RowExtensions
	{
		/// <summary>
		/// With no fields given, every property of the first non-null row becomes a column, and no
		/// header row is written.
		/// </summary>
		public static object[,] GetValuesArray(this IEnumerable<object> rows)
		=> rows.GetValuesArray(null, null, DataUsage.None, null);

		public static object[,] GetValuesArray(this IEnumerable<object> rows, IEnumerable<string> fields)
			=> rows.GetValuesArray(fields, null, DataUsage.None, null);

		/// <summary>
		/// Passing Provided makes the supplied captions the header row instead of the field names.
		/// </summary>
		public static object[,] GetValuesArray(this IEnumerable<object> rows, IEnumerable<string> fields, IEnumerable<string> captions)
		=> rows.GetValuesArray(fields, null, DataUsage.Provided, captions);

		/// <summary>
		/// No captions are passed, so here Provided also falls back to captions from the model.
		/// </summary>
		public static object[,] GetValuesArray(this IEnumerable<object> rows, IEnumerable<string> fields, DataUsage headerType)
			=> rows.GetValuesArray(fields, null, headerType);

		public static object[,] GetValuesArray(this IEnumerable<object> rows,
			IEnumerable<string> fields, Dictionary<string, PropertyInfo> properties)
			=> rows.GetValuesArray(fields, properties, DataUsage.None);

		private static object[,] GetValuesArray(this IEnumerable<object> rows,
			IEnumerable<string> fields = null,
			Dictionary<string, PropertyInfo> properties = null,
			DataUsage headerType = DataUsage.None,
			IEnumerable<string> captions = null)
		{
			// The type comes from the first non-null row, so an empty sequence or one with only
			// null rows leaves it null.
			var elementType = rows.HasAny() ? rows.FirstOrDefault(row => row != null)?.GetType() : null;

			bool withHeader = headerType != DataUsage.None;

			if (elementType == null)
			{
				// With no typed row, the result is either empty or a header only. For example,
				// fields {"A","B"} with no captions give a 1x2 array holding "A" and "B". fields
				// must be non-null here.
				if (!withHeader)
					return new object[,] { };

				var header = new object[1, fields.Count()];

				(captions ?? fields).ForEach((f, i) =>
				{
					header[0, i] = f;
				});

				return header;
			}

			// properties defaults to the element type's dictionary, and fields defaults to all of
			// its keys in dictionary order.
			properties = properties ?? elementType.GetPropertiesDict();
			fields = fields ?? properties.Select(v => v.Key).ToArray();

			if (!fields.Any())
			{
				return new object[,] { };
			}

			int rowShift = withHeader ? 1 : 0;

			// The height counts every row, null rows included, plus one for the header. For
			// example, 3 rows and 2 fields with a header give a 4x2 array.
			object[,] cellsData = new object[rows.Count() + rowShift, fields.Count()];

			if (withHeader)
			{
				var header = fields;
				// Supplied captions win only in Provided mode. Provided without captions, and
				// every other header mode, goes to the model branch.
				if (captions != null && headerType == DataUsage.Provided)
				{
					header = captions;
				}
				else
				{
					var nameToCaptionMap = ExcelTableReader.GetNameToCaptionMap(elementType);
					// FromModel keeps raw field names. Any other mode swaps each field for its
					// mapped caption's Name and keeps the field name when there is no mapping or
					// the Name is null.
					if (headerType != DataUsage.FromModel)
						header = fields.Select(f =>
							nameToCaptionMap.TryGetValue(f, out var cap) ? cap?.Name ?? f : f);
				}
				header.ForEach((h, colindex) =>
				{
					cellsData[0, colindex] = h;
				});
			}

			// Data rows start at rowShift, so with a header row 0 of the data goes into array row
			// 1.
			rows.ForEach((row, rowIndex) =>
			{
				fields.Select(f => row.GetPropertyValue(f, properties)).ForEach((v, colIndex) =>
				{
					cellsData[rowIndex + rowShift, colIndex] = v;
				});
			});

			return cellsData;
		}
		/// <summary>
		/// Возвращает значения полей массивом, null заменён на строку "NULL"
		/// </summary>
		/// <param name="row"></param>
		/// <param name="fields"></param>
		/// <param name="properties"></param>
		/// <returns></returns>
		internal static IEnumerable<object> GetValuesArrayWithNulls(this object row, IEnumerable<string> fields,
			Dictionary<string, PropertyInfo> properties)
		{
			// A field with no matching property yields null, while a property whose value is null
			// yields "NULL".
			object GetValue(string field)
			{
				if (properties.TryGetValue(field, out var prop))
					return prop.GetValue(row) ?? "NULL";
				return null;
			}

			// A null row fills every column with "NULL".
			if (row == null)
				return fields.Select(f => "NULL");
			return fields.Select(f => GetValue(f));
		}

		public static object[,] GetValuesArrayWithNulls(this IEnumerable<object> rows, IEnumerable<string> fields,
						Dictionary<string, PropertyInfo> properties)
		{
			// An empty sequence gives a 0x0 array. Otherwise the width always equals the field
			// count.
			if (rows.HasAny() == false)
				return new object[,] { };

			var colsCount = fields.Count();

			var cellsData = new object[rows.Count(), colsCount];

			int rowIndex = 0;
			foreach (var row in rows)
			{
				var data = row.GetValuesArrayWithNulls(fields, properties);
				for (int j = 0; j < colsCount; j++)
				{
					cellsData[rowIndex, j] = data.ElementAt(j);
				}
				++rowIndex;
			}
			return cellsData;
		}

		/// <summary>
		/// Each caption is the mapped Name, or the field itself when it is unmapped. Fields default
		/// to the type's exact property names.
		/// </summary>
		public static IEnumerable<string> GetColumnCaptions(this Type t, IEnumerable<string> fields = null)
		{
			fields = fields ?? t.GetExactPropertyNames();
			var map = ExcelTableReader.GetNameToCaptionMap(t);
			return fields.Select(field => map.GetValueOrDefault(field)?.Name ?? field);
		}

		/// <summary>
		/// Single-object form: one flat array in field order, using the object's own property
		/// dictionary by default.
		/// </summary>
		public static object[] GetValuesArray(this object data,
			IEnumerable<string> fields = null,
			Dictionary<string, PropertyInfo> properties = null)
		{
			properties = properties ?? data.GetType().GetPropertiesDict();
			fields = fields ?? properties.Select(p => p.Key);
			return fields.Select(f => data.GetPropertyValue(f, properties)).ToArray();
		}
	}
}
