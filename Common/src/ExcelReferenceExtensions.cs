using System.Linq;
using Common.TableExtensions;
using ExcelDna.Integration;

namespace Common
{
    /// <summary>
    /// Сдвиги и растяжения ссылок на ячейки листа (Vertical - вдоль строк, Horizontal - вдоль столбцов),
    /// а также перевод номера колонки (с нуля) в её буквенное имя и обратно: 0 - "A", 25 - "Z", 26 - "AA"
    /// </summary>
    public static class ExcelReferenceExtensions
    {
        /// <summary>
        /// Ссылка, сдвинутая на <paramref name="count"/> ячеек вперёд
        /// </summary>
        public static ExcelReference CellsAfter(this ExcelReference reference, Orientation orientation, int count)
        {
            return orientation == Orientation.Vertical
                ? new ExcelReference(reference.RowFirst + count, reference.RowLast + count, reference.ColumnFirst, reference.ColumnLast, reference.SheetId)
                : new ExcelReference(reference.RowFirst, reference.RowLast, reference.ColumnFirst + count, reference.ColumnLast + count, reference.SheetId);
        }

        /// <summary>
        /// Ссылка, сдвинутая на <paramref name="count"/> ячеек назад
        /// </summary>
        public static ExcelReference CellsBefore(this ExcelReference reference, Orientation orientation, int count)
        {
            return reference.CellsAfter(orientation, -count);
        }

        /// <summary>
        /// Первая ячейка ссылки, растянутая ещё на <paramref name="count"/> ячеек
        /// </summary>
        public static ExcelReference ExpandCellToRow(this ExcelReference reference, Orientation orientation, int count)
        {
            return orientation == Orientation.Vertical
                ? new ExcelReference(reference.RowFirst, reference.RowFirst + count, reference.ColumnFirst, reference.ColumnFirst, reference.SheetId)
                : new ExcelReference(reference.RowFirst, reference.RowFirst, reference.ColumnFirst, reference.ColumnFirst + count, reference.SheetId);
        }

        /// <summary>
        /// Ячейка перед ссылкой (строкой выше при Vertical, столбцом левее при Horizontal)
        /// </summary>
        public static ExcelReference CellBefore(this ExcelReference reference, Orientation orientation)
        {
            return reference.CellsBefore(orientation, 1);
        }

        /// <summary>
        /// Первая запись таблицы в строке (Vertical) или столбце (Horizontal) ссылки: <paramref name="fieldsCount"/> ячеек,
        /// без ячейки самой ссылки, если не <paramref name="withFirstCell"/>
        /// </summary>
        public static ExcelReference FirstRecordHere(this ExcelReference reference, int fieldsCount, Orientation orientation, bool withFirstCell = false)
        {
            var skip = withFirstCell ? 0 : 1;
            return orientation == Orientation.Vertical
                ? new ExcelReference(reference.RowFirst, reference.RowFirst, reference.ColumnFirst + skip, reference.ColumnFirst + fieldsCount - 1, reference.SheetId)
                : new ExcelReference(reference.RowFirst + skip, reference.RowFirst + fieldsCount - 1, reference.ColumnFirst, reference.ColumnFirst, reference.SheetId);
        }

        /// <summary>
        /// Запись из <paramref name="fieldsCount"/> ячеек перед ссылкой (строкой выше при Vertical, столбцом левее при Horizontal)
        /// </summary>
        public static ExcelReference FirstRecordBefore(this ExcelReference reference, int fieldsCount, Orientation orientation)
        {
            return reference.CellBefore(orientation).FirstRecordHere(fieldsCount, orientation, true);
        }

        /// <summary>
        /// <paramref name="dataCount"/> записей по <paramref name="fieldsCount"/> полей после ссылки: под ней при Vertical, правее при Horizontal
        /// </summary>
        public static ExcelReference TableAfter(this ExcelReference reference, int dataCount, int fieldsCount, Orientation orientation)
        {
            return orientation == Orientation.Vertical
                ? new ExcelReference(reference.RowFirst + 1, reference.RowFirst + dataCount, reference.ColumnFirst, reference.ColumnFirst + fieldsCount - 1, reference.SheetId)
                : new ExcelReference(reference.RowFirst, reference.RowFirst + fieldsCount - 1, reference.ColumnFirst + 1, reference.ColumnFirst + dataCount, reference.SheetId);
        }

        /// <summary>
        /// Ссылка не пуста и лежит в пределах листа (1048576 строк, 16384 столбца)
        /// </summary>
        public static bool IsValid(this ExcelReference reference)
        {
            return reference != null && reference.RowFirst >= 0 && reference.ColumnFirst >= 0
                   && reference.RowFirst <= reference.RowLast && reference.ColumnFirst <= reference.ColumnLast
                   && reference.RowLast < 1048576 && reference.ColumnLast < 16384;
        }

        public static bool IntersectsWith(this ExcelReference reference, ExcelReference other)
        {
            return reference != null && other != null && reference.SheetId == other.SheetId
                   && reference.RowFirst <= other.RowLast && other.RowFirst <= reference.RowLast
                   && reference.ColumnFirst <= other.ColumnLast && other.ColumnFirst <= reference.ColumnLast;
        }

        /// <summary>
        /// Адрес без листа: "B3" или "B3:D5"
        /// </summary>
        public static string GetA1Address(this ExcelReference reference)
        {
            var first = reference.ColumnFirst.DecimalToAny() + (reference.RowFirst + 1);
            return reference.RowFirst == reference.RowLast && reference.ColumnFirst == reference.ColumnLast
                ? first
                : first + ":" + reference.ColumnLast.DecimalToAny() + (reference.RowLast + 1);
        }

        /// <summary>
        /// Адрес первой ячейки в стиле R1C1
        /// </summary>
        public static string GetR1C1Address(this ExcelReference reference)
        {
            return $"R{reference.RowFirst + 1}C{reference.ColumnFirst + 1}";
        }

        /// <summary>
        /// Диапазон листа <paramref name="worksheet"/> с теми же строками и столбцами
        /// </summary>
        public static NetOffice.ExcelApi.Range ToRange(this ExcelReference reference, NetOffice.ExcelApi.Worksheet worksheet)
        {
            return worksheet.Range(worksheet.Cells[reference.RowFirst + 1, reference.ColumnFirst + 1],
                worksheet.Cells[reference.RowLast + 1, reference.ColumnLast + 1]);
        }

        public static string DecimalToAny(this int number)
        {
            var name = string.Empty;
            for (++number; number > 0; number = (number - 1) / 26)
            {
                name = (char)('A' + (number - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>
        /// Номер колонки (с нуля) по её буквенному имени; <paramref name="defaultValue"/>, если это не имя колонки
        /// </summary>
        public static int AnyToDecimal(this string name, int defaultValue)
        {
            name = name?.ToUpperInvariant();
            if (string.IsNullOrEmpty(name) || !name.All(c => c >= 'A' && c <= 'Z'))
            {
                return defaultValue;
            }
            return name.Aggregate(0, (number, c) => number * 26 + c - 'A' + 1) - 1;
        }
    }
}
