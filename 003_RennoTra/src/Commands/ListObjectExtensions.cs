/*
 * Extension helpers for Excel tables that find columns by exact name and set word wrap or widths,
 * doing nothing when a name is empty or not found.
 */
using System;
using System.Linq;
using NetOffice.ExcelApi;
using ListObject = NetOffice.ExcelApi.ListObject;

namespace RennoTra.Commands
{
	internal static class ListObjectExtensions
	{
		/// <summary>
		/// Affects only the data body, not the header; an empty name or a missing column is a
		/// no-op.
		/// </summary>
		public static void SecColumnWordWrap( this ListObject listObject, string columnName, bool wordWrap )
		{
			if ( string.IsNullOrEmpty( columnName ) )
			{
				return;
			}
			var col = listObject.ColumnByName( columnName );
			if ( col == null )
			{
				return;
			}
			col.DataBodyRange.WrapText = wordWrap;
		}

		/// <summary>
		/// Exact, case-sensitive match on the column name; returns the first match or null.
		/// </summary>
		public static ListColumn ColumnByName( this ListObject listObject, string name )
		{
			return listObject.ListColumns.FirstOrDefault( column => column.Name == name );
		}

		/// <summary>
		/// Both names must be non-empty and present, else nothing changes. A multiplier applies
		/// only when the source width is a double, e.g. 10 with 1.5 gives 15; otherwise the raw
		/// width value is copied.
		/// </summary>
		public static void CopyColumnWidth( this ListObject listObject, string srcColumnName, string dstColumnName, double? multiplier = null )
		{
			if ( string.IsNullOrEmpty( srcColumnName ) || string.IsNullOrEmpty( dstColumnName ) )
			{
				return;
			}
			ListColumn srcColumn = null, dstColumn = null;
			foreach ( ListColumn listColumn in listObject.ListColumns )
			{
				if ( listColumn.Name == srcColumnName )
				{
					srcColumn = listColumn;
				}
				if ( listColumn.Name == dstColumnName )
				{
					dstColumn = listColumn;
				}
			}
			if ( srcColumn != null && dstColumn != null )
			{
				if ( multiplier.HasValue )
				{
					if ( srcColumn.Range.Columns.ColumnWidth is double width )
					{
						dstColumn.Range.Columns.ColumnWidth = width * multiplier.Value;
						return;
					}
				}
				dstColumn.Range.Columns.ColumnWidth = srcColumn.Range.Columns.ColumnWidth;
			}
		}

		/// <summary>
		/// No-op when no names are given or width is zero or negative.
		/// </summary>
		public static void SetColumnsWidth( this ListObject listObject, int width, params string[] colNames )
		{
			if ( !colNames.HasAny() ||
				 width <= 0 )
			{
				return;
			}

			colNames.ForEach( colName => { listObject.ListColumns[ colName ].Range.ColumnWidth = width; } );
		}
	}
}
