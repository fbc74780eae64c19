/*
 * Adds request-tracking members and emitent sector, engine name, market name and boards group
 * columns to StocksFields.
 */
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class StocksFieldsEx : StocksFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string EmitentSector { get; set; }
		public string EngineName { get; set; }
		public string MarketName { get; set; }
		public string BoardsGroup { get; set; }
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
