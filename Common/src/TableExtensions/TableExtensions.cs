/*
 * Sheet geometry helpers for table definitions. GetEntireRange works out where a table lands
 * relative to a formula cell, taking its header and orientation into account. ToRow2D lays out a
 * string list as a single row or column. JoinArrays packs several tables' data arrays into one
 * grid, either side by side or stacked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ExcelDna.Integration;

using NetOffice.ExcelApi.Enums;

using Common.RowExtensions;


namespace Common.TableExtensions
{
	public static class TableExtensions
	{
		public static ExcelReference GetEntireRange(this ITableDefinition tableDef, ExcelReference reference)
		{
			// No header gives 0. A header placed before the formula starts the range one line
			// earlier (-1), and otherwise the header pushes it one line later (+1).
			var headerShift = tableDef.ShowHeader == ShowHeader.None ? 0 : tableDef.HeaderBeforeFormula ? -1 : 1;

			// Vertical puts Height on rows and Width on columns. For example, a reference at row 4
			// with Height 3, Width 2 and a header after it gives rows 5-7 and two columns. Any
			// other orientation swaps these, with the shift applied to columns.
			return tableDef.Orientation != Orientation.Vertical ?
				new ExcelReference(reference.RowFirst,
					reference.RowFirst + tableDef.Width - 1,
					reference.ColumnFirst + headerShift,
					reference.ColumnFirst + tableDef.Height + headerShift - 1,
					reference.SheetId) :
				new ExcelReference(reference.RowFirst + headerShift,
					reference.RowFirst + tableDef.Height + headerShift - 1,
					reference.ColumnFirst,
					reference.ColumnFirst + tableDef.Width - 1,
					reference.SheetId);
		}

		/// <summary>
		/// Vertical yields a 1xN row, and any other orientation an Nx1 column. Values are
		/// upper-cased only when upperCase is true.
		/// </summary>
		public static string[,] ToRow2D(this IEnumerable<string> data, Orientation orientation, bool? upperCase = null)
		{
			if (orientation == Orientation.Vertical)
			{
				var arr = new string[1, data.Count()];
				int i = 0;
				data.ForEach(v => arr[0, i++] = upperCase == true ? v.ToUpper() : v);
				return arr;
			}
			else
			{
				var arr = new string[data.Count(), 1];
				int i = 0;
				data.ForEach(v => arr[i++, 0] = upperCase == true ? v.ToUpper() : v);
				return arr;
			}
		}

		public static object[,] JoinArrays(this IEnumerable<ITableDefinition> tables, Orientation orientation)
		{
			if (!tables.HasAny())
				return new object[,] { };

			object[,] CreateArray()
			{
				// Horizontal places tables side by side, taking the maximum height and the summed
				// width. Any other orientation stacks them, summing heights and taking the widest.
				return orientation == Orientation.Horizontal ?
					new object[tables.Max(t => t.Height), tables.Sum(t => t.Width)] :
					new object[tables.Sum(t => t.Height), tables.Max(t => t.Width)];
			}

			var resArray = CreateArray();

			int shift = 0;
			foreach (var t in tables)
			{
				var arr = t.GetDataArray();

				for (int h = 0; h < t.Height; h++)
				{
					for (int w = 0; w < t.Width; w++)
					{
						if (orientation == Orientation.Horizontal)
						{
							resArray[h, w + shift] = arr[h, w];
						}
						else
						{
							resArray[h + shift, w] = arr[h, w];
						}
					}
				}
				// The offset moves by each table's width or height. For example, widths 2 and 3
				// put the second table at column 2 in a 5-column grid, and cells beyond a shorter
				// table stay null.
				shift += orientation == Orientation.Horizontal ? t.Width : t.Height;
			}

			return resArray;
		}

	}
}
