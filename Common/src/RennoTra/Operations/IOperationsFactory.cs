/*
 * Factory contract that builds Excel operations from references, arrays, styles and table
 * definitions. Every product is an IExcelOperation or a subtype of it, so the caller runs each one
 * through PerformOperation or PerformOperationAsMacro. The two tuple methods measure used areas
 * instead, and their results can size the clearing operations.
 */
using Common;
using NetOffice.ExcelApi.Enums;
using System.Collections.Generic;
using ExcelDna.Integration;
using Common.TableExtensions;

namespace RennoTra.Operations
{
	public interface IOperationsFactory
	{
		IExcelOperation ApplyFormatsOperation(ExcelReference reference, ITableDefinition table);
		IExcelOperation ApplyStyleOperation(ExcelReference reference, RangeStyle style);
		IExcelOperation ArrayToRangeOperation(ExcelReference reference, object[,] array, bool formulaInFirstCell = false);
		IExcelOperation CellCommentOperation(ExcelReference reference, string notes);
		IExcelOperation ClearRangeOperation(ExcelReference reference);
		/// <summary>
		/// cleanHeight and cleanWidth give the area size explicitly, and the result also exposes
		/// its first-row and below-first-row sub-ranges.
		/// </summary>
		IClearSheetAreaOperation ClearSheetAreaOperation(ExcelReference reference, int cleanHeight, int cleanWidth);
		IExcelOperation ClearUsedRangeOperation(ExcelInvokeParams invokeParams, int dataColsCount, int dataRowsCount = 0);
		IExcelOperation MergeOperation(IEnumerable<MergeCellsRequest> merges);
		IMultiTableOperation MultiTableOperation(ExcelReference reference, IEnumerable<ITableDefinition> data);
		/// <summary>
		/// The returned operation's WriteFirstValue and ValueProperty are settable, so callers can
		/// adjust them before performing it.
		/// </summary>
		IRowsToTableOperation RowsToTableOperation(ExcelReference reference, ITableDefinition data);
		/// <summary>
		/// Размеры (строки, столбцы) заполненной области вокруг ячейки reference.
		/// </summary>
		(int Rows, int Columns) GetAroundCellUsedRange(ExcelReference reference);
		/// <summary>
		/// Размеры (строки, столбцы) используемой области листа ячейки reference.
		/// </summary>
		(int Rows, int Columns) GetWorksheetUsedRange(ExcelReference reference);
	}
}
