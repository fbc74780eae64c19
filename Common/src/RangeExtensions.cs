/*
 * Extension methods that move data between Excel ranges and .NET values through NetOffice
 * wrappers: reading rows into models, writing 2-D arrays with per-column number formats and an
 * optional Excel table, copying formulas with highlighted comments, and applying styles. Writers
 * size the target to the array, unmerge and clear it, and apply formats before writing values.
 * Readers stop at the worksheet's used range so whole-column ranges do not pull in empty rows.
 * GetValueFiltered also drops hidden rows and columns, using zero-based offsets from GetHidden
 * that line up with the value array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDna.Integration;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;

namespace Common
{
	public static class RangeExtensions
	{
		/// <summary>
		/// A cell counts as empty when Value2 is null, when Value is Excel-DNA's ExcelEmpty marker,
		/// or when its text is empty; a null range throws.
		/// </summary>
		public static bool IsEmpty( this Range range )
		{
			if ( range == null )
			{
				throw new ArgumentNullException( "range" );
			}
			if ( range.Value2 == null )
			{
				return true;
			}

			if ( range.Value is ExcelEmpty )
			{
				return true;
			}

			return string.IsNullOrEmpty( range.Value2.ToString() );
		}

        /// <summary>
        /// Builds one T per row. A property is set only when BaseParamsParser can convert its cell;
        /// otherwise it keeps its default. A row is added even when nothing converted, and a null
        /// range yields an empty list.
        /// </summary>
        public static IList<T> ToModel<T>( this Range range, ExcelColumnAttribute[] attributes ) where T : new()
        {
	        if ( range == null )
	        {
		        return new List<T>();
	        }

            var result = new List<T>();
            // Counts the rows from the range's first row to the used range's last row; a range
            // starting at row 3 with the used range ending at row 10 gives 8.
            var lasttr = range.Worksheet.UsedRange.LastRow() - range.Row + 1;
	        var csch = 0;

            foreach ( Range rr in range.Rows )
            {
                var outmodel = new T();
                csch++;
                if (rr.Value is object[,] va)
                {
                    foreach (var attr in attributes)
                    {
                        var prop = attr.Property;
                        // RealNumber is an absolute sheet column, so it is shifted by the range's
                        // first column: with the range starting in column C (3), RealNumber 5
                        // reads index 3 of the row array.
                        var value = va[1, attr.RealNumber - range.Column  + 1];
                        if ( BaseParamsParser.TryParse( prop.PropertyType, value, out var converted ) )
                        {
                            prop.SetValue(outmodel, converted);
                        }
                    }

                    result.Add(outmodel);
                    // The row count starts at the range's first row, so it is compared with the
                    // number of rows from there to the used range's last row.
                    if ( csch == lasttr ) break;
                }
            }

            return result;
        }

		public static int LastRowIndex(this Range range)
	        => range.End(XlDirection.xlUp).Row;

		public static int LastColIndex(this Range range)
			=> range.End(XlDirection.xlToLeft).Column;

		/// <summary>
		/// Existing comments are always removed, so a value for which IsNone holds leaves the cell
		/// with no comment; AutoSize fits the box to the text.
		/// </summary>
		public static void SetComment(this Range range, string comment)
		{
			range.ClearComments();

			if ( comment.IsNone() ) return;

			range.AddComment(comment);
			range.Comment.Shape.TextFrame.AutoSize = true;
		}

		/// <summary>
		/// Zip pairs the first row's cells with the comments in order and stops at the shorter
		/// side, so surplus comments are ignored and unpaired cells keep their old comments.
		/// </summary>
		public static void SetComments(this Range range, IEnumerable<string> comments)
			=> range.Rows[1].Cells.Zip( comments, ( cell, comment ) => new { cell, comment } )
			        .ForEach( v => SetComment( v.cell, v.comment ) );

        /// <summary>
        /// Sizes the range to a zero-based array (bounds 0..2 and 0..1 give 3 rows by 2 columns),
        /// unmerges and clears it, writes the values and returns the resized range.
        /// </summary>
        public static Range ResizeAndSet(this Range range, object[,] data, string[] formats = null)
        {
            var rows = data.GetUpperBound(0) + 1;
            var cols = data.GetUpperBound(1) + 1;
            range = range.Resize(rows, cols);
            
            UnMergeClear(range);

            // Formats are used only with exactly one per column and at least one row below the
            // first; each non-null format covers its column from the second row down and is set
            // before the values are written.
            if (formats != null && formats.Length == cols && rows > 1)
            {
                if (formats.Any(v => v.Is()))
                {
                    formats.ForEach((f, i) => {
                        if (f != null)
                            range.Columns[i + 1].Offset(1).Resize(rows - 1).NumberFormat = f;
                    });
                }
            }
            
            range.Value = data;
            return range;
        }

        /// <summary>
        /// MergeCells can be true, false or mixed; unmerging happens only when both the parsed and
        /// the raw value are true, while Clear always runs.
        /// </summary>
        public static void UnMergeClear(this Range range)
        {
            if (BaseParamsParser.Parse<bool>(range.MergeCells, false))
            {
                if (range.MergeCells is bool merged && merged)
                {
                    range.UnMerge();
                }
            }

            range.Clear();
        }

		/// <summary>
		/// Vertical places dataCount rows by fieldsCount columns one row below; horizontal places
		/// fieldsCount - 1 rows by dataCount columns one column to the right. From B2 with 5 items
		/// and 4 fields this gives B3:E7 or C2:G4.
		/// </summary>
		public static Range TableAfter( this Range range, int datalen, int fieldsCount, TableExtensions.Orientation orientation )
			=> orientation == TableExtensions.Orientation.Vertical
				? TableUnder( range, datalen, fieldsCount )
				: TableRight( range, datalen, fieldsCount );

		private static Range TableUnder( this Range range, int dataCount, int fieldsCount )
			=> range.Offset( 1, 0 ).Resize( dataCount, fieldsCount );

		private static Range TableRight( this Range range, int dataCount, int fieldsCount )
			=> range.Offset( 0, 1 ).Resize( fieldsCount - 1, dataCount );

		/// <summary>
		/// Writes through Value by default; any other usage writes Value2 after passing the array
		/// through ConvertDates with a day.month.year pattern.
		/// </summary>
		public static Range SetRangeValue(this Range range, object[,] value, 
			TableExtensions.ValuePropertyUsage propertyUsage = TableExtensions.ValuePropertyUsage.Value )
		{
			if ( propertyUsage == TableExtensions.ValuePropertyUsage.Value )
			{
				range.Value = value;
			}
			else
			{
				range.Value2 = value.ConvertDates("dd.MM.yyyy");
			}
			return range;
		}

		/// <summary>
		/// CountLarge holds cell counts too large for the 32-bit Count, such as a whole sheet's;
		/// Count is used when CountLarge is unavailable or null.
		/// </summary>
		public static long GetSafeCount( this Range range )
		{
			if ( range.EntityIsAvailable( "CountLarge" ) )
			{
				return (long?)range.CountLarge ?? range.Count;
			}
			return range.Count;
		}

		/// <summary>
		/// TintAndShade is copied only when it holds a double. A COM error ends the copy without
		/// notice, and properties already set stay set.
		/// </summary>
		public static void CopyStyleElement( this Range range, TableStyleElement tse )
		{
			try
			{
				if ( tse == null || !tse.HasFormat )
				{
					return;
				}
				range.Font.Color = tse.Font.Color;
				range.Font.Name = tse.Font.Name;
				range.Font.Size = tse.Font.Size;
				range.Font.Bold = tse.Font.Bold;
				range.Font.Italic = tse.Font.Italic;
				range.Interior.ThemeColor = tse.Interior.ThemeColor;
				if ( tse.Interior.TintAndShade is double )
				{
					range.Interior.TintAndShade = tse.Interior.TintAndShade;
				}
			}
			catch ( System.Runtime.InteropServices.COMException )
			{
			}
		}

		/// <summary>
		/// Resets the destination's fill and comment first. A destination with the source's R1C1
		/// formula is marked as automatic, and one with a different formula stays unmarked. An
		/// empty destination gets a copy of the source and is marked. A destination holding a
		/// constant is marked only when commentForManualCell is given.
		/// </summary>
		public static void CopyFormulaTo( this Range source, Range destination, string commentForAutoCell, string commentForManualCell = null )
		{
			destination.ClearInterior();

			if ( HasFormula( destination ) )
			{
				if ( source.HasSameFormulaWith( destination ) )
				{
					FormatAutomaticCell( destination, commentForAutoCell );
				}
			}
			else if ( destination.IsEmpty() )
			{
				source.Copy( destination );
				FormatAutomaticCell( destination, commentForAutoCell );
			}
			else if ( !string.IsNullOrEmpty( commentForManualCell ) )
			{
				FormatAutomaticCell( destination, commentForManualCell );
			}
		}

		/// <summary>
		/// R1C1 text makes relative references equal across positions, so =R[-1]C+1 means "cell
		/// above plus one" in either cell.
		/// </summary>
		private static bool HasSameFormulaWith( this Range first, Range second )
			=> first.FormulaR1C1.ToString() == second.FormulaR1C1.ToString();

		/// <summary>
		/// HasFormula is null for a mixed range; only a real true counts.
		/// </summary>
		public static bool HasFormula( this Range range )
			=> range.HasFormula is bool value && value;

		/// <summary>
		/// The old comment is deleted first because AddComment fails on a cell that already has
		/// one; yellow fill and a comment come only with a non-empty comment.
		/// </summary>
		private static void FormatAutomaticCell( Range range, string comment = null )
		{
			range.Comment?.Delete();
			range.Interior.Pattern = XlPattern.xlPatternSolid;
			if ( string.IsNullOrEmpty( comment ) ) return;

			range.Interior.Color = XlRgbColor.rgbYellow;
			range.AddComment( comment );
		}

		private static void ClearInterior( this Range range )
		{
			range.Interior.Pattern = XlPattern.xlPatternSolid;
			range.Interior.Color = XlColorIndex.xlColorIndexNone;
			range.Comment?.Delete();
		}

		/// <summary>
		/// B3:D7 gives 3 + 5 - 1 = 7.
		/// </summary>
		public static int LastRow( this Range range )
			=> range.Row + range.Rows.Count - 1;

		public static int LastColumn( this Range range )
			=> range.Column + range.Columns.Count - 1;

		/// <summary>
		/// Format i goes to column i+1 (vertical) or row i+1 (horizontal). For the text format "@"
		/// the target's contents are blanked before the format is set. The using statement releases
		/// each column or row wrapper.
		/// </summary>
		public static void ApplyFormats( this Range range, IEnumerable<string> formats, TableExtensions.Orientation orientation = TableExtensions.Orientation.Vertical )
		{
			if ( range == null || !formats.HasAny() ) return;

			formats.ForEach( ( format, index ) =>
			{
				using var target = orientation == TableExtensions.Orientation.Vertical
					? range.Columns[ index + 1 ]
					: range.Rows[ index + 1 ];

				if ( format == "@" )
				{
					target.Value2 = string.Empty;
				}
				target.NumberFormat = format;
			} );
		}

		public static void ApplyStyle( this Range range, RangeStyle style )
		{
			if ( range == null || style == null ) return;

			if ( style.Bold.HasValue )
				range.Font.Bold = style.Bold.Value;

			if ( style.Italic.HasValue )
				range.Font.Italic = style.Italic.Value;

			if ( style.HorizontalAlignment.HasValue )
				range.HorizontalAlignment = style.HorizontalAlignment.Value;

			if ( style.VerticalAlignment.HasValue )
				range.VerticalAlignment = style.VerticalAlignment.Value;

			if ( style.IndentLevel.HasValue )
				range.IndentLevel = style.IndentLevel.Value;
		}

        /// <summary>
        /// A single cell comes back as a 1x1 array only when something is hidden; otherwise its
        /// plain value is returned.
        /// </summary>
        public static object GetValueFiltered( this Range range )
        {
            if (range is null)
                return null;

            var usedLast = range.Worksheet.UsedRange.LastRow();           
            // When the range reaches below the used range's last row, it is resized to that many
            // rows counted from its own top.
            var rng = range.LastRow() > usedLast ? range.Resize(usedLast) : range;

            var rows = rng.Rows.GetHidden(true);
            var cols = rng.Columns.GetHidden(false);
            var values = rng.Value as object[,];

            if ( !rows.Any() && !cols.Any())
                return values != null ? values.FilterNullRows() : rng.Value;

            if (values == null)
            {
                var single = rng.Value;
                return single == null ? null : new object[,] { { single } };
            }

            // The result is the full array minus the hidden counts; 5x4 with two hidden rows and
            // no hidden columns gives 3x4.
            var newValues = new object[values.GetLength(0) - rows.Count, values.GetLength(1) - cols.Count];

            int row = 0;
            var start = values.GetLowerBound(0);

            for ( int v = values.GetLowerBound(0); v <= values.GetUpperBound(0); v++ )
            {
                // Excel arrays start at 1, so subtracting the lower bound gives GetHidden's
                // zero-based offset; columns use the same bound.
                if (!rows.Contains(v - start))
                {
                    var col = 0;
                    for ( int u = values.GetLowerBound(1); u <= values.GetUpperBound(1); u++ )
                    {
                        if (!cols.Contains(u - start))
                        {
                            newValues[row, col] = values[v, u];
                            col++;
                        }
                    }
                    row++;
                }
            }

            return newValues.FilterNullRows();
        }

        /// <summary>
        /// Writes the array from the top-left cell of a raw range object, optionally as a table,
        /// and returns the COM object of the range or of the new table; an array with no rows or
        /// columns writes nothing and returns null.
        /// </summary>
        public static object SetDataToRange(this object[,] data, object range, bool withTable, string tableName, string[] formats = null)
        {
            if (data.GetLength(0) == 0 || data.GetLength(1) == 0)
                return null;

            var rgn = new Range(null, range).Cells[1, 1].Resize(data.GetUpperBound(0) + 1, data.GetUpperBound(1) + 1);
            rgn = rgn.ClearTargetRange(withTable, tableName);

            if (formats != null)
                rgn.ApplyFormats(formats);

            rgn = rgn.SetRangeValue(data);
            return withTable ? rgn.AddListObject(tableName).UnderlyingObject : rgn.UnderlyingObject;
        }       

        /// <summary>
        /// Tables named tableName_ plus digits, as SetListObjName produces, are deleted one by one
        /// until none remains on the target; any other table throws. The range is then unmerged and
        /// cleared.
        /// </summary>
        private static Range ClearTargetRange(this Range range, 
                                              bool withTable, string tableName)
        {
            while (withTable && range.ListObject != null)
            {
                if (Regex.IsMatch(range.ListObject.Name, $"^{tableName}_\\d+$"))
                    range.ListObject.Delete();
                else throw new Exception("Целевой диапазон содержит таблицу");
            }

            range.UnMergeClear();
            return range;
        }

        /// <summary>
        /// xlYes makes the first row of the data the table's header row.
        /// </summary>
        private static ListObject AddListObject(this Range range, string tableName)
        {
            return range.Worksheet.ListObjects.Add(XlListObjectSourceType.xlSrcRange, range, null, XlYesNoGuess.xlYes).SetListObjName(tableName);
        }

        /// <summary>
        /// Tries tableName_1, tableName_2 and so on until a rename takes effect. Failed attempts on
        /// taken names are suppressed; a name refused though no table or name holds it (one that
        /// Excel rejects, such as one with a space) ends the attempts, and the table keeps the name
        /// Excel gave it.
        /// </summary>
        private static ListObject SetListObjName(this ListObject listObject, string name)
        {
            // Table names may not match defined names either, so both collections are checked when
            // deciding whether to try the next suffix.
            var workbook = listObject.Range.Worksheet.GetWorkbook();
            var index = 0;
            string indexedName; 

            do
            {
                index++;
                indexedName = $"{name}_{index}";
                SystemExtensions.SuppressException<string>(() => listObject.Name = indexedName, null, nameof(SetListObjName));
            } while (listObject.Name != indexedName
                     && (workbook.Tables().Any(t => t.Name.EqualsInvariant(indexedName))
                         || workbook.Names().Any(n => n.Name.EqualsInvariant(indexedName))));

            return listObject;
        }

        /// <summary>
        /// Records zero-based positions of hidden rows or columns in order. The walk stops on
        /// reaching the row or column that LastRowIndex or LastColIndex gives for the used range,
        /// and that row or column is not tested.
        /// </summary>
        private static HashSet<int> GetHidden(this Range range, bool isRow)
        {
            int limit = isRow ? range.Worksheet.UsedRange.LastRowIndex() : range.Worksheet.UsedRange.LastColIndex();
            var result = new HashSet<int>();

            int ind = 0;
            foreach ( Range current in range )
            {
                if (isRow && current.Row == limit ||
                    !isRow && current.Column == limit) break;

                if ( (bool)current.Hidden )
                {
                    result.Add(ind);
                }
                ind++;
            }

            return result;
        }
    }

	/// <summary>
	/// A null property leaves that attribute untouched in ApplyStyle.
	/// </summary>
	public class RangeStyle
	{
		public bool? Bold { get; set; }
		public bool? Italic { get; set; }
		public XlHAlign? HorizontalAlignment { get; set; }
		public XlVAlign? VerticalAlignment { get; set; }

		public int? IndentLevel { get; set; }
	}
}
