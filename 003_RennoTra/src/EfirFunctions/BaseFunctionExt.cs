/*
 * Extension helpers that clear sheet areas around a function's output and map a header flag to a
 * header type for field selection. Each clearing operation comes from the operations factory and
 * runs at once as a macro, rather than being queued on a CallInfo. ClearSheetArea returns false
 * and clears nothing when there is no caller or when the area fails the request's IntersectsWith
 * check.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Commands;
using RennoTra.Models;
using RennoTra.Operations;
using ExcelDna.Integration;
using System.Collections.Generic;
using ExcelDna.Integration.CustomUI;

namespace RennoTra.EfirFunctions
{
    internal static class BaseFunctionExt
    {
        /// <summary>
        /// Cell value of a function whose request matched no data (#N/A, as Excel's lookups give).
        /// </summary>
        public static object NoMatchErrorReport => ExcelError.ExcelErrorNA;

        /// <summary>
        /// For horizontal output, fields run across rows and records across columns, so the width
        /// and height are swapped. Without a record count one record is assumed.
        /// </summary>
        public static bool ClearDataArea(this ExcelInvokeParams request, IOperationsFactory factory, int fieldsCount, int recordsCount = 1)
        {
            return request.Orientation == Orientation.Vertical
                ? request.ClearSheetArea(factory, fieldsCount, recordsCount)
                : request.ClearSheetArea(factory, recordsCount, fieldsCount);
        }

        public static bool CleanAuto(this ExcelInvokeParams request, IOperationsFactory factory, AutoClean autoClean, int cleanWidth, int cleanHeight)
        {
            // Disabled clears nothing but reports success. UsedRange and Worksheet replace the
            // given size with the request's measured cells, as (height, width). Any other value
            // keeps the caller's cleanWidth and cleanHeight.
            switch (autoClean)
            {
                case AutoClean.Disabled: return true;
                case AutoClean.UsedRange: 
                    (cleanHeight, cleanWidth) = request.UsedAroundCells;
                    break;
                case AutoClean.Worksheet: 
                    (cleanHeight, cleanWidth) = request.UsedWorksheetCells;
                    break;
                default:
                    break;
            }

            return request.ClearSheetArea(factory, cleanWidth, cleanHeight);
        }

        public static bool ClearSheetArea(this ExcelInvokeParams request, IOperationsFactory factory, int cleanWidth, int cleanHeight)
        {
            if (request.Caller == null)
                return false;

            // The factory takes height before width, the reverse of this method's parameters.
            var operation = factory.ClearSheetAreaOperation(request.Caller, cleanHeight, cleanWidth);

            // The caller cell itself is left out of the first-row check. If either part of the
            // area intersects the request, nothing is cleared and false is returned.
            if (request.IntersectsWith(operation.RangeBelowFirstRow) || request.IntersectsWith(operation.RangeFirstRowWithoutFirstCell))
                return false;

            operation.PerformOperationAsMacro();
            return true;
        }

        public static void ClearUsedRange(this ExcelInvokeParams request, IOperationsFactory factory, int dataColsCount, int dataRowsCount = 0)
        {
            // Rows are passed before columns, and the default of 0 rows is handed to the factory
            // as is.
            var op = factory.ClearUsedRangeOperation(request, dataRowsCount, dataColsCount);
            op.PerformOperationAsMacro();
        }

        public static CommandsExt.SelectedTuple GetSelectedTuple<T>(this IEnumerable<T> allFields,
            IEnumerable<string> selectedCodes, ShowHeader? header = ShowHeader.Default)
            where T : BaseColumns, new()
        {
            // Only ShowHeader.Use gives Russian headers; Default, any other value and null give
            // none.
            return allFields.GetSelectedTuple(selectedCodes,
                header == ShowHeader.Use
                    ? (HeaderTypes?) HeaderTypes.Rus
                    : HeaderTypes.None);
        }
    }
}
