/*
 * Writes an ITableDefinition into Excel around the formula cell named by Reference. It can write a
 * first value into that cell and a header row either before the formula or in the formula's own
 * row. Column comments go next to the header, and the records follow after it. Horizontal tables
 * are written as built; for any other orientation every block is transposed. The local functions
 * share fieldsDef, fieldsCount and dataLen, which are set only after the header-space check and
 * before any local function that reads them runs.
 */
using Common;
using Common.RowExtensions;
using Common.TableExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Log;
using ExcelDna.Integration;
using Efir.DataHub.Models.Models;
using NetOffice.ExcelApi.Enums;

namespace RennoTra.Operations
{
    // этот класс подготавливает данные к выводу в эксель в табличном формате. То есть создаем таблицу размерности width м х height n для записи в эксель
    internal class RowsToTableOperation : BaseArrayOperation, IRowsToTableOperation
    {
        private readonly ITableDefinition _tableDef;

        public RowsToTableOperation(IExcel excel, IAddInLogger logger, ExcelReference reference, ITableDefinition data) : base(excel, logger, reference)
        {
            _tableDef = data;
        }

        public ITableDefinition TableDef => _tableDef;
        /// <summary>
        /// When true, the formula cell itself receives the table's first value, and the header then
        /// starts at that cell instead of skipping its first caption.
        /// </summary>
        public bool WriteFirstValue { get; set; }
        public XlVAlign? HeaderVAlign { get; set; }
        public XlHAlign? HeaderHAlign { get; set; }

        public override void PerformOperation()
        {
            IEnumerable<string> fieldsDef;
            int fieldsCount;
            int dataLen;

            void PerformOp(ExcelReference range, object[,] arrData)
            {
                new ArrayToRangeOperation(Excel, Logger, range, arrData)
                {
                    ValueProperty = ValueProperty
                }
                .PerformOperation();
            }

            void PutDataHere()
            {
                // With the header hidden or placed before the formula, the first record goes in
                // the formula's own row or column and the rest follow it.
                if (dataLen == 0)
                {
                    return;
                }

                var first = Reference.FirstRecordHere(fieldsCount, _tableDef.Orientation);

                // The formula cell holds the first field, so only fields two onward of the first
                // record are written here; a one-field table writes nothing in this row.
                if (fieldsCount > 1)
                {
                    PerformOp(first, FirstColRowData());
                }

                if (dataLen == 1)
                {
                    return;
                }

                // The remaining records skip the first one. Example: 3 records and 4 fields give
                // fields 2–4 of record 1 here, then a 2×4 block for records 2 and 3.
                var second = Reference.TableAfter(dataLen - 1, fieldsCount, _tableDef.Orientation);

                var arrData = GetOrientedArray(GetValsArray(_tableDef.Data.Skip(1), fieldsDef));
                PerformOp(second, arrData);
            }

            object[,] GetValsArray(IEnumerable<IFields> rows, IEnumerable<string> fields)
            {
                // WithNulls keeps empty values as nulls in the array, and the other branch uses
                // the plain value conversion; both apply the definition's Properties.
                return _tableDef.WithNulls
                    ? rows.GetValuesArrayWithNulls(fields, _tableDef.Properties)
                    : rows.GetValuesArray(fields.ToArray(), _tableDef.Properties);
            }

            void PutHeader()
            {
                // Field names serve as captions unless user captions are requested; if these are
                // null, the names mapped for DataType are used.
                var capts = _tableDef.ShowHeader == ShowHeader.UserCaptions ? _tableDef.GetCaptions() : fieldsDef;
                capts ??= GetDefaultCaptions();

                if (!_tableDef.HeaderBeforeFormula && !WriteFirstValue)
                {
                    // Надо пропустить первый столбец, потому что после формулы он уже есть
                    capts = capts.Skip(1);
                }

                if (!capts.HasAny())
                {
                    return;
                }

                var headerArray = capts.ToRow2D(_tableDef.Orientation, _tableDef.HeaderUppercase);

                var reference = _tableDef.HeaderBeforeFormula ?
                    Reference.FirstRecordBefore(fieldsCount, _tableDef.Orientation) :
                    Reference.FirstRecordHere(fieldsCount, _tableDef.Orientation, WriteFirstValue);

                // Any merged cells in the header range are unmerged before the header array is
                // written across them.
                Excel.UnMergeRange(reference);

                PerformOp(reference, headerArray);

                // Alignment is styled only when at least one of the header alignments is set.
                if (HeaderHAlign.HasValue || HeaderVAlign.HasValue)
                {
                    new ApplyStyleOperation(Excel, Logger, reference, new RangeStyle
                    {
                        HorizontalAlignment = HeaderHAlign,
                        VerticalAlignment = HeaderVAlign
                    }).PerformOperation();
                }

                var comments = _tableDef.GetComments();

                // With comments off and none defined, nothing is written. With comments off but
                // some defined, each one is replaced by null, so the same cells get empty
                // comments.
                if (!_tableDef.ShowComments && !comments.HasAny())
                {
                    return;
                }

                if (!_tableDef.ShowComments)
                {
                    comments = comments.Select(t => (string)null);
                }

                // The comment row sits CommentsLocation cells before the formula, shifted by one
                // when the header already occupies the cell before it, and it spans Width cells
                // across the table.
                var delta = _tableDef.HeaderBeforeFormula ? 1 : 0;

                var commentRange = Reference
                    .CellsBefore(_tableDef.Orientation, delta - _tableDef.CommentsLocation)
                    .ExpandCellToRow(_tableDef.Orientation.Opposite(), _tableDef.Width - 1);

                new CellCommentRangeOperation(Excel, Logger, commentRange, comments).PerformOperation();
            }

            // Only a header placed before the formula needs room. It needs a row above the formula
            // for horizontal tables and a column to its left otherwise; ExcelReference indices are
            // zero-based, so 0 means the sheet edge.
            bool HasSpaceForHeader()
            {
                if (!_tableDef.HeaderBeforeFormula || _tableDef.ShowHeader == ShowHeader.No)
                {
                    return true;
                }

                if (_tableDef.Orientation == Orientation.Horisontal)
                {
                    return Reference.RowFirst > 0;
                }

                return Reference.ColumnFirst > 0;
            }

            // Each field key maps to the Name of its caption entry, or to the key itself when
            // there is no entry.
            IEnumerable<string> GetDefaultCaptions()
            => ExcelTableReader
                .GetNameToCaptionMap(_tableDef.DataType)
                .Select(v => (v.Value?.Name ?? v.Key));

            object[,] FirstColRowData()
            {
                var data = GetValsArray(_tableDef.Data.Take(1), fieldsDef.Skip(1));
                return GetOrientedArray(data);
            }

            // Without room for the header, only an error is logged and nothing at all is written,
            // including the data.
            if (!HasSpaceForHeader())
            {
                Logger.Error("Перед формулой нет места для вывода заголовка.");
                return;
            }

            fieldsDef = _tableDef.GetFields();
            fieldsCount = fieldsDef.Count();
            dataLen = _tableDef.Data?.Count() ?? 0;

            // The first value needs both data and at least one field, and it is written to the
            // single formula cell only.
            if (WriteFirstValue && _tableDef.Data.HasAny() && fieldsCount > 0)
            {
                // Начальное значение (если есть) для первой ячейки
                var rangeFirst = new ExcelReference(Reference.RowFirst, Reference.RowFirst, Reference.ColumnFirst, Reference.ColumnFirst, Reference.SheetId);
                var t = _tableDef.GetFirstValue();
                new CellUpdateOperation(Excel, Logger, rangeFirst, t).PerformOperation();
            }

            // A hidden header frees the formula row, so the data starts there.
            if (_tableDef.ShowHeader.IsHidden())
            {
                PutDataHere();
                return;
            }

            PutHeader();

            if (_tableDef.HeaderBeforeFormula)
            {
                // Заголовк выведен перед формулой, нечего выводить в формулу данные второй раз.
                PutDataHere();
                return;
            }

            if (dataLen == 0)
            {
                return;
            }

            // Here the header occupies the formula row, so all dataLen records go after it, built
            // from the full data array without a header row.
            var range = Reference.TableAfter(dataLen, fieldsCount, _tableDef.Orientation);

            var arrData = GetOrientedArray((object[,])_tableDef.GetDataArrayNoHeader());
            PerformOp(range, arrData);
        }

        /// <summary>
        /// Data arrays are built record-per-row; a non-horizontal table turns records into columns
        /// by transposing.
        /// </summary>
        private object[,] GetOrientedArray(object[,] data)
        {
            return _tableDef.Orientation == Orientation.Horisontal
                ? data
                : data.Transposed();
        }
    }
}
