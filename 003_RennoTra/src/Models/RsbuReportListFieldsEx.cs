/*
 * Adds request-tracking members to RsbuReportListFields and exposes period_name through
 * IPeriodName, which satisfies GetDataKey's constraints.
 */
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{
	public class RsbuReportListFieldsEx : RsbuReportListFields, IRequestedCode, IPeriodName
	{
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Returns the inherited fininstId directly, without a null fallback.
		/// </summary>
		public long GetSecondaryId() => fininstId;
		#endregion IRequestedCode

		#region IPeriodName
		string IPeriodName.period_name => period_name;
		#endregion IPeriodName
	}
}
