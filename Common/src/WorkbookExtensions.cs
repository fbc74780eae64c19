/*
 * Extension methods for an Excel workbook that enumerate its worksheets, tables and names, look up
 * worksheets and custom document properties, and add uniquely named worksheets. FindTableMatching
 * turns the column map built for a type into column attributes and asks each worksheet in turn for
 * a matching table. AddWorksheetWithName picks a free name through GetNextWorksheetName before
 * creating the sheet, and that method retries with numbered suffixes that stay within the
 * sheet-name length limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.TableExtensions;
using System.Runtime.InteropServices;
using NetOffice.ExcelApi;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

namespace Common
{
	public static class WorkbookExtensions
	{
		/// <summary>
		/// Excel's limit on worksheet name length; both GetNextWorksheetName overloads trim to fit
		/// it.
		/// </summary>
		private const int MAX_WS_NAME_LENGTH = 31;

		public static IEnumerable<ListObject> Tables(this Workbook workbook)
		{
			foreach (Worksheet worksheet in workbook.Worksheets)
			{
				foreach (ListObject listObject in worksheet.ListObjects)
				{
					yield return listObject;
				}
			}
		}

		public static IEnumerable<Name> Names(this Workbook workbook)
		{
			foreach (Name name in workbook.Names)
				yield return name;
		}

		private static IEnumerable<string> WorksheetNames(this Workbook workbook)
		{
			return workbook.Worksheets.Cast<Worksheet>().Select(v => v.Name);
		}

		public static IEnumerable<Worksheet> Worksheets(this Workbook workbook)
		{
			foreach (Worksheet worksheet in workbook.Worksheets)
			{
				yield return worksheet;
			}
		}

		public static Worksheet GetWorksheetByName(this Workbook workbook, string name)
		{
			return Worksheets(workbook).FirstOrDefault(s => s.Name.EqualsInvariant(name));
		}

		public static Worksheet GetWorksheetByCodeName(this Workbook workbook, string codeName)
		{
			return Worksheets(workbook).FirstOrDefault(s => s.CodeName == codeName);
		}

		/// <summary>
		/// Returns null when the type maps no columns or the workbook is null, and throws when no
		/// worksheet holds a matching table.
		/// </summary>
		public static MatchedTable FindTableMatching<T>(this Workbook workbook)
		{
			var attrList = ExcelTableReader.CreateMap<T>().Select(v => v.Value.Value).ToArray();
			MatchedTable FindTable(ExcelColumnAttribute[] attrList)
			{
				// The first mapped column's name serves as the caption to search for; Select is
				// lazy, so scanning stops at the first worksheet that yields a table.
				var firstCaption = attrList.First().Name;
				return Worksheets(workbook)
					.Select(worksheet => WorksheetExtensions.FindTable(worksheet, attrList, firstCaption))
					.FirstOrDefault(t => t != null);
			}

			if (!attrList.Any() || workbook == null)
			{
				return null;
			}

			var table = FindTable(attrList);
			if (table is null)
			{
				throw new Exception("Не удалось найти таблицу с данными для импорта, соответствующую образцу");
			}

			return table;
		}

		public static DocumentProperty GetCustomProperty(this Workbook book, string propertyName)
		{
			var properties = book.CustomDocumentProperties as DocumentProperties;
			if (properties is null)
			{
				return null;
			}

			try
			{
				// Any exception while reading the properties is swallowed and treated as not
				// found.
				return properties.Cast<DocumentProperty>().FirstOrDefault(v => v.Name.EqualsInvariant(propertyName));
			}
			catch
			{
				return null;
			}
		}

		public static DocumentProperty SetCustomProperty(this Workbook book, string propertyName, object addValue)
		{
			var properties = book.CustomDocumentProperties as DocumentProperties;
			if (properties is null)
			{
				return null;
			}

			var property = book.GetCustomProperty(propertyName);
			if (property is null)
			{
				// A missing property is always added with the string type; an existing one keeps
				// its type and only gets the new value.
				return properties.Add(propertyName, false, MsoDocProperties.msoPropertyTypeString, addValue);
			}

			property.Value = addValue;
			return property;
		}

		public static Name FindName(this Workbook book, string name)
		{
			// Also matches sheet-scoped names, stored as "Sheet!name".
			return book.Names.FirstOrDefault(n => n.Name == name || n.Name.EndsWith("!" + name));
		}

		public static Worksheet AddWorksheetWithName(this Workbook wb, string name)
		{
			// The name is chosen before the sheet is added, so the new sheet's default name is not
			// among those checked.
			var sheetName = wb.GetNextWorksheetName(name);
			Worksheet AddSheet()
			{
				try
				{
					return wb.Worksheets.Add() as Worksheet;
				}
				catch (COMException)
				{
					throw new Exception($"Не удалось добавить лист \"{sheetName}\", возможно книга защищена от изменений.");
				}
			}

			var sheet = AddSheet();
			sheet.Name = sheetName;
			return sheet;
		}

		public static string GetNextWorksheetName(this Workbook wb, string name)
		{
			var hashSet = SystemExtensions.ComServerAwaiter(() => WorksheetNames(wb)).ToHashSetInvariant();

			name = name.Length > MAX_WS_NAME_LENGTH ? name.Substring(0, MAX_WS_NAME_LENGTH) : name;
			if (!hashSet.Contains(name))
			{
				return name;
			}

			return hashSet.GetNextWorksheetName(name);
		}

		private static string GetNextWorksheetName(this HashSet<string> existingNames, string name)
		{
			var index = 0;
			string FindName()
			{
				index++;
				var suffix = $" ({index})";
				// Example: a 31-character name with suffix " (1)" is cut to 27 characters, giving
				// 31; at " (10)" it is cut to 26.
				var next = name.Length + suffix.Length > MAX_WS_NAME_LENGTH
					? name.Substring(0, MAX_WS_NAME_LENGTH - suffix.Length)
					: name;
				next += suffix;
				return next;
			}

			var found = FindName();
			while (existingNames.Contains(found))
			{
				found = FindName();
			}

			return found;
		}
	}
}
