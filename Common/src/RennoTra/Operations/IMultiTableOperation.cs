using System.Collections.Generic;

using Common.TableExtensions;
using NetOffice.ExcelApi.Enums;

namespace RennoTra.Operations
{
	/// <summary>
	/// Запись строк из нескольких таблиц в диапазон
	/// </summary>
	public interface IMultiTableOperation : IExcelOperation
	{
		/// <summary>
		/// Orientation used to place the tables next to one another.
		/// </summary>
		Orientation Orientation { get; set; }
		/// <summary>
		/// Must run before the operations list is read.
		/// </summary>
		void PrepareOperations();
		List<IRowsToTableOperation> Operations { get; }

		/// <summary>
		/// Null leaves the header alignment unchanged.
		/// </summary>
		XlHAlign? HeaderHAlign { get; set; }
		XlVAlign? HeaderVAlign { get; set; }
	}
}
