/*
 * Same request wrapper as TimeTableFieldsEx, over the version 2 bond schedule row.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Version 2 schedule row. A null FinToolID gives 0.
	/// </summary>
	public class TimeTableV2FieldsEx : TimeTableV2Fields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Keeps the version 1 key rule, so both schedule versions link rows by the same instrument
		/// id.
		/// </summary>
		public long GetSecondaryId() => FinToolID??0;
		#endregion IRequestedCode		
	}
}
