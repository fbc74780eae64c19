/*
 * Operation that writes one table definition, with WriteFirstValue and ValueProperty settable
 * before it runs.
 */
using Common.TableExtensions;

namespace RennoTra.Operations
{
	public interface IRowsToTableOperation : IExcelOperation
	{
		bool WriteFirstValue { get; set; }
		ITableDefinition TableDef { get; }

		ValuePropertyUsage ValueProperty { get; set; }
	}
}
