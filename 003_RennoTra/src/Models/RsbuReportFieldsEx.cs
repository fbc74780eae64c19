/*
 * Presents an RSBU report row with its source link turned into a spreadsheet download formula. It
 * adds request-tracking members and an Id, and exposes period_name through IPeriodName so
 * GetDataKey can build keys from it.
 */
using System;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class RsbuReportFieldsEx : Efir.DataHub.Models.Models.Emitent.RsbuReportFields, IRequestedCode, IPeriodName
	{		
		public new string source_link
		{
			get
			{
				// A present link u returns =HYPERLINK("u",…) with a fixed Russian label. An absent
				// link returns null, not the empty string that RatingsHistoryFieldsEx returns.
				if(!base.source_link.IsNone())
					return $"=HYPERLINK(\"{base.source_link}\",\"Скачать\")";
				else
					return null;
			}
			set => base.source_link = value;
		}

		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Returns the inherited fininstId directly, with no null fallback.
		/// </summary>
		public long GetSecondaryId() => fininstId;
		public string Id { get; set; }
		#endregion IRequestedCodes
		#region IPeriodName
		string IPeriodName.period_name => period_name;
		#endregion IPeriodName
	}
}
