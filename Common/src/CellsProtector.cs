/*
 * Records single worksheet cells, keyed by row, column and sheet handle, and answers whether a
 * given reference overlaps any recorded cell. AddCell and AddCells fill the set, and AddCells
 * expands a rectangular reference into every cell it covers. RangeContainsProtectedCells then
 * tests each recorded cell against the reference's bounds. References made of several areas are
 * handled in both directions by recursing into each inner area.
 */
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;

namespace Common
{
    internal class CellsProtector
    {
        private readonly HashSet<ExcelCell> _protectedCells = new HashSet<ExcelCell>();

        private class ExcelCell : System.IEquatable<ExcelCell>
        {
            public int Row { get; private set; }

            public int Column { get; private set; }

            public System.IntPtr SheetId { get; private set; }

            public ExcelCell(int row, int column, System.IntPtr sheetId)
            {
                Row = row;
                Column = column;
                SheetId = sheetId;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as ExcelCell);
            }

            public bool Equals(ExcelCell p)
            {
                // If parameter is null, return false.
                if ((object) p == null)
                {
                    return false;
                }

                // Optimization for a common success case.
                if (ReferenceEquals(this, p))
                {
                    return true;
                }

                // If run-time types are not exactly the same, return false.
                if (GetType() != p.GetType())
                {
                    return false;
                }

                // Return true if the fields match.
                return Row == p.Row && Column == p.Column && SheetId == p.SheetId;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // XORs the row hash with the column and sheet hashes, each multiplied by 397.
                    // Arithmetic is unchecked, so overflow wraps instead of throwing. For example,
                    // row 2 and column 3 contribute 2 ^ 1191 before the sheet term.
                    return Row.GetHashCode() ^ Column.GetHashCode() * 397 ^ SheetId.GetHashCode() * 397;
                }
            }

            public override string ToString()
            {
                return $"R:{Row},C:{Column},S:{SheetId}";
            }
        }

        public void AddCell(int rowId, int columnId, System.IntPtr sheetId)
        {
            _protectedCells.Add(new ExcelCell(rowId, columnId, sheetId));
        }

        public void AddCells(ExcelReference range)
        {
            // A reference with no inner list, or with a single area, is treated as one rectangle,
            // and every cell within its inclusive bounds is added. For example, rows 1 to 2 by
            // columns 0 to 2 add six cells. Any other reference is added area by area. Cells added
            // twice are absorbed by the set through ExcelCell equality.
            if (range.InnerReferences == null || range.InnerReferences.Count == 1)
                for (int row = range.RowFirst; row <= range.RowLast; row++)
                    for (int col = range.ColumnFirst; col <= range.ColumnLast; col++)
                        _protectedCells.Add(new ExcelCell(row, col, range.SheetId));
            else
                foreach (var c in range.InnerReferences)
                    AddCells(c);
        }
        
        public bool RangeContainsProtectedCells(ExcelReference range)
        {
            // A null reference counts as no overlap.
            if (range == null) return false;
            if (range.InnerReferences == null || range.InnerReferences.Count == 1)
            {
                // Compares each recorded cell against the rectangle's inclusive bounds on the same
                // sheet. The cost grows with the number of recorded cells, not with the size of
                // the range.
                if (_protectedCells.Any(protectedCell => protectedCell.SheetId == range.SheetId
                    && protectedCell.Row >= range.RowFirst && protectedCell.Row <= range.RowLast
                    && protectedCell.Column >= range.ColumnFirst && protectedCell.Column <= range.ColumnLast))
                    return true;
            } 
            else if(range.InnerReferences.Any(RangeContainsProtectedCells))
                return true;

            return false;
        }
    }
}
