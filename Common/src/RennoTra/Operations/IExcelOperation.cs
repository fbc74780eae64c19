/*
 * Contract for an Excel action bound to a reference, run directly or as a macro.
 */
using ExcelDna.Integration;

namespace RennoTra.Operations
{
	public interface IExcelOperation
	{
		void PerformOperation();
		void PerformOperationAsMacro();
		RennoTra.Log.IAddInLogger Logger { get; }
		ExcelReference Reference { get; }
	}
}
