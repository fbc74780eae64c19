/*
 * Adds request-tracking members and emitent sector, boards group and instrument type columns to
 * StockBoardsFields.
 */
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class StockBoardsFieldsEx : StockBoardsFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string EmitentSector { get; set; }
		public string BoardsGroup { get; set; }
		public string InstrumentType { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Keyed by instrument; a null fintoolId gives 0.
		/// </summary>
		public long GetSecondaryId() => fintoolId ?? 0;
		#endregion IRequestedCode		
	}
}
