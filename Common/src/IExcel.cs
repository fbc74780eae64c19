/*
 * Contract for writing to Excel ranges addressed by ExcelDna references. It covers values,
 * merging, cell notes, clearing, number formats, alignment, per-cell formats and whole-range
 * styles. Every member takes the target ExcelReference first, so callers work in sheet coordinates
 * rather than Range objects.
 */
using System.Collections.Generic;
using NetOffice.ExcelApi.Enums;
using ExcelDna.Integration;
using Common.TableExtensions;

namespace Common
{
	public interface IExcel
	{
		void SetRangeValue(ExcelReference reference, object value);
		/// <summary>
		/// formatting chooses between the Value and Value2 range properties and defaults to Value.
		/// </summary>
		void SetRangeValue(ExcelReference reference, object[,] data, ValuePropertyUsage formatting = ValuePropertyUsage.Value);

		void MergeRange(ExcelReference reference);
		void UnMergeRange(ExcelReference reference);

		void SetRangeComment(ExcelReference reference, string notes);

		void SetComments(ExcelReference reference, string[] notes);
		void ClearContents(ExcelReference reference);
		void SetRangeNumberFormat(ExcelReference reference, string v);
		void ClearComments(ExcelReference reference);
		void SetRangeHorizontalAlignment(ExcelReference reference, XlHAlign value);
		void SetRangeVerticalAlignment(ExcelReference reference, XlVAlign value);
		void ApplyFormats(ExcelReference reference, IEnumerable<string> formats, Orientation orientation);
		void ApplyStyle(ExcelReference reference, RangeStyle style);
	}
}
