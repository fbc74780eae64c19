/*
 * Contract giving access to a fields provider, an error-catching switch and a logger.
 */
using RennoTra.SystemEx;
using RennoTra.Log;


namespace Common
{
	public interface IComHelper
	{
		IBaseFieldsProvider FieldsProvider { get; }
		bool CatchErrors { get; set; }
		IAddInLogger Logger { get; }
	}
}
