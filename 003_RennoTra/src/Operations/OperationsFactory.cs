/*
 * Builds each kind of Excel operation with the shared IExcel and logger injected, so callers
 * supply only the target reference and the operation's own data. None of the operations is
 * performed here. Callers run them directly, through PerformOperationAsMacro, or in a batch. It
 * also offers two used-range lookups that go through BaseParamsParser.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Log;
using ExcelDna.Integration;
using System.Collections.Generic;

namespace RennoTra.Operations
{
    /// <summary>
    /// Фабрика операций, вызываются функциями
    /// </summary>
    internal class OperationsFactory : IOperationsFactory
    {
        private readonly IExcel _excel;
        private readonly IAddInLogger _logger;

        public OperationsFactory(IExcel excel, IAddInLogger logger)
        {
            _excel = excel;
            _logger = logger;
        }

        /// <summary>
        /// Each call creates a new, independent operation object.
        /// </summary>
        public IExcelOperation ApplyFormatsOperation(ExcelReference reference, ITableDefinition table)
            => new ApplyFormatsOperation(_excel, _logger, reference, table);

        public IExcelOperation ApplyStyleOperation(ExcelReference reference, RangeStyle style) =>
            new ApplyStyleOperation(_excel, _logger, reference, style);

        // необязательный параметр используется в случае матричной формулы
        public IExcelOperation ArrayToRangeOperation(ExcelReference reference, object[,] array
            , bool formulaInFirstCell = false)
            => new ArrayToRangeOperation(_excel, _logger, reference, array, formulaInFirstCell);

        public IExcelOperation CellCommentOperation(ExcelReference reference, string notes)
            => new CellCommentOperation(_excel, _logger, reference, notes);

        public IExcelOperation ClearRangeOperation(ExcelReference reference)
            => new ClearRangeOperation(_excel, _logger, reference);

        /// <summary>
        /// Returns the specific interface so callers can read the computed sub-ranges before
        /// performing the operation.
        /// </summary>
        public IClearSheetAreaOperation ClearSheetAreaOperation(ExcelReference reference, int cleanHeight, int cleanWidth)
            => new ClearSheetAreaOperation(_excel, _logger, reference, cleanHeight, cleanWidth);

        public IExcelOperation ClearUsedRangeOperation(ExcelInvokeParams invokeParams, int dataColsCount, int dataRowsCount = 0)
            => new ClearUsedRangeOperation(_excel, _logger, invokeParams, dataColsCount, dataRowsCount);

        public IExcelOperation MergeOperation(IEnumerable<MergeCellsRequest> merges) =>
            new MergeOperation(_excel, _logger, merges);

        /// <summary>
        /// PrepareOperations must still be called on the result before it is performed.
        /// </summary>
        public IMultiTableOperation MultiTableOperation(ExcelReference reference, IEnumerable<ITableDefinition> data)
            => new MultiTableOperation(_excel, _logger, reference, data);

        /// <summary>
        /// Created without setting WriteFirstValue or header alignment, which MultiTableOperation
        /// sets on the ones it builds.
        /// </summary>
        public IRowsToTableOperation RowsToTableOperation(ExcelReference reference, ITableDefinition data)
            => new RowsToTableOperation(_excel, _logger, reference, data);

        /// <summary>
        /// Looks up the worksheet of the reference and asks for the used range around that cell.
        /// </summary>
        public (int Rows, int Columns) GetAroundCellUsedRange(ExcelReference reference)
            => BaseParamsParser.GetAroundCellUsedRange(BaseParamsParser.GetWorksheet(reference), reference);

        /// <summary>
        /// When no worksheet is found for the reference, the result is (0, 0) rather than a lookup.
        /// </summary>
        public (int Rows, int Columns) GetWorksheetUsedRange(ExcelReference reference)
            => BaseParamsParser.GetWorksheet(reference) is { } worksheet ? BaseParamsParser.GetWorksheetUsedRange(worksheet) : (0, 0);
    }
}
