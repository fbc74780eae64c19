/*
 * An Excel operation that also exposes two sub-ranges of the area it clears.
 */
using ExcelDna.Integration;

namespace RennoTra.Operations
{
	public interface IClearSheetAreaOperation : IExcelOperation
	{
		ExcelReference RangeBelowFirstRow { get; }
		ExcelReference RangeFirstRowWithoutFirstCell { get; }
	}
}
