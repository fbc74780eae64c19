/*
 * Clears worksheet areas relative to the calling Excel cell. ClearDataArea and CleanAuto settle a
 * width and height and pass them to ClearSheetArea, which builds a clear operation through the
 * factory and runs it as a macro. ClearUsedRange passes its row and column counts straight to the
 * factory.
 */
using Common;
using RennoTra.Models;
using RennoTra.Operations;
using ExcelDna.Integration;

namespace RennoTra.ElrolorFunctions
{
    // ReSharper disable once InconsistentNaming
    internal static class ExcelInvokeParamsExt
    {
        public static bool ClearDataArea(
            this ExcelInvokeParams request, 
            IOperationsFactory factory,
            int fieldsCount, 
            int recordsCount)
        {
            // Unless IsRow, records span the columns and fields the rows; e.g. 3 fields and 10
            // records give width 10, height 3.
            return !request.IsRow
                ? request.ClearSheetArea(factory, recordsCount, fieldsCount)
                : request.ClearSheetArea(factory, fieldsCount, recordsCount);
        }

        public static bool CleanAuto(
            this ExcelInvokeParams request, 
            IOperationsFactory factory, 
            AutoClean autoClean,
            int cleanWidth,
            int cleanHeight)
        {
            // Enum values not listed here keep the caller's width and height.
            switch (autoClean)
            {
                // NoClear reports success without clearing anything.
                case AutoClean.NoClear:
                    return true;
                case AutoClean.AroundCell:
                    (cleanHeight, cleanWidth) = factory.GetAroundCellUsedRange(request.Caller);
                    break;
                case AutoClean.Worksheet:
                    (cleanHeight, cleanWidth) = factory.GetWorksheetUsedRange(request.Caller);
                    break;
            }
            return request.ClearSheetArea(factory, cleanWidth, cleanHeight);
        }

        public static bool ClearSheetArea(
            this ExcelInvokeParams request, 
            IOperationsFactory factory,
            int cleanWidth, 
            int cleanHeight)
        {
            if (request.Caller == (ExcelReference) null)
                return false;

            // The factory takes height before width, the reverse of this method's parameters.
            IClearSheetAreaOperation clearOperation = factory.ClearSheetAreaOperation(request.Caller, cleanHeight, cleanWidth);

            // Nothing is cleared if the caller lies inside either range, and false is returned.
            if (request.IntersectsWith(clearOperation.RangeBelowFirstRow) || request.IntersectsWith(clearOperation.RangeFirstRowWithoutFirstCell))
                return false;

            clearOperation.PerformOperationAsMacro();
            return true;
        }

        public static void ClearUsedRange(this ExcelInvokeParams request, IOperationsFactory factory, int dataColsCount, int dataRowsCount = 0)
        {
            factory.ClearUsedRangeOperation(request, dataRowsCount, dataColsCount).PerformOperationAsMacro();
        }
    }
}
