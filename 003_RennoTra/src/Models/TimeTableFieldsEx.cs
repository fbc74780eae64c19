/*
 * Extends a bond payment schedule row with the request fields, linking each schedule row to its
 * instrument.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Payment schedule row. A null FinToolID gives 0.
	/// </summary>
	public class TimeTableFieldsEx : TimeTableFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// 0 is the value these models use for no instrument link.
		/// </summary>
		public long GetSecondaryId() => FinToolID??0;
		#endregion IRequestedCode		
	}
}
