/*
 * Declares an abstract base carrying a Field name, and a key builder for report rows.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.EfirFunctions;
using Newtonsoft.Json;

namespace RennoTra.Models
{
	public abstract class RsbuReportHorizontal : IFields
	{
		public string Field { get; set; }
	}

	public static class CustomRsbuReportFieldsExt
	{
		/// <summary>
		/// GetDataKey joins the typed id and the period with " - ". For example, id 123 and period
		/// Q1 give "123 - Q1"; a null period gives just the id.
		/// </summary>
		public static string GetDataKey<T>(this T data)
			where T : IRequestedCode, IPeriodName
		{
			if (data.period_name != null)
				return $"{data.GetTypedId().Id} - {data.period_name}";
			else
				return data.GetTypedId().Id;
		}
	}
}
