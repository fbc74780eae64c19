using RennoTra.SystemEx;
using RennoTra.Log;
using ExcelDna.Integration;
using NetOffice.ExcelApi.Enums;

namespace Common
{
	/// <summary>
	/// Where headers, fields or comments come from: none, supplied by the caller, or taken from the
	/// model.
	/// </summary>
	public enum DataUsage
	{
		None,
		Provided,
		FromModel,
		FromModelAttributes
	}
}
