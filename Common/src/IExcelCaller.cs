/*
 * Contract for querying Excel about the calling cell, the function wizard, A1 addresses, offsets
 * and volatility.
 */
using ExcelDna.Integration;

namespace Common
{
	public interface IExcelCaller
	{
		bool IsInFunctionWizard { get; }
		ExcelReference GetCaller();
		string GetA1Address(ExcelReference reference);
		ExcelReference GetPrecedentReference(ExcelReference cellReference, int rowOffset, int columnOffset);
		void MarkFunctionAsNonVolatile();
	}
}
