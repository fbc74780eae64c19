/*
 * Writes a new value into the reference. When a comment is given, it then sets that comment
 * through a nested CellCommentOperation. That operation is performed directly in the same call
 * rather than queued, so both writes happen in one pass.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Log;
using ExcelDna.Integration;
using NetOffice.ExcelApi;
using System;

namespace RennoTra.Operations
{
    /// <summary>
    /// Операция обновляет ячейку: задаёт новое значение и, если нужно, комментарий
    /// </summary>
    internal class CellUpdateOperation : BaseOperation
    {
        public object Value { get; set; }
        public string Comment { get; set; }

        public CellUpdateOperation(IExcel excel, IAddInLogger logger, ExcelReference reference,
            object newValue, string comment = null)
            : base(excel, logger, reference)
        {
            Value = newValue;
            Comment = comment;
        }

        public override void PerformOperation()
        {
            Excel.SetRangeValue(Reference, Value);

            // The comment step is skipped unless IsNone reports a comment; the cell's value has
            // already been written either way.
            if (!Comment.IsNone())
            {
                new CellCommentOperation(Excel, Logger, Reference, Comment).PerformOperation();
            }
        }
    }
}
