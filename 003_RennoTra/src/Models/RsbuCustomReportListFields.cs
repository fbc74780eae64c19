/*
 * Adds request-tracking members, a guid, a nullable fininstId, status and update_date to
 * RsbuReportListFields. It also implements ICustomReportListFields explicitly, forwarding
 * period_date, period_name and counterpartyid to the inherited fields in both directions.
 */
using Efir.DataHub.Models.Models.Emitent;
using System;

namespace RennoTra.Models
{
	public class RsbuCustomReportListFields : RsbuReportListFields, ICustomReportListFields, IRequestedCode
	{
		#region IRequestedCode
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		public bool IsEmpty { get; set; }
		public string guid { get; set; }
		public long? fininstId { get; set; }
		/// <summary>
		/// Keyed by the class's own nullable fininstId; null gives 0.
		/// </summary>
		public long GetSecondaryId() => fininstId ?? 0;
		public int? status { get; set; }
		public DateTime? update_date { get; set; }
		#endregion IRequestedCode

		#region ICustomReportListFields
		/// <summary>
		/// Each explicit accessor reads and writes the inherited field directly, so the interface
		/// and the base row never diverge.
		/// </summary>
		DateTime ICustomReportListFields.period_date
		{
			get => period_date;
			set => period_date = value;
		}

		string ICustomReportListFields.period_name
		{
			get => period_name;
			set => period_name = value;
		}

		int? ICustomReportListFields.counterpartyid
		{
			get => counterpartyid;
			set => counterpartyid = value;
		}
		#endregion ICustomReportListFields
	}
}
