/*
 * Wraps an RUPrice SecuritiesFields row so it can serve as a cache item, a requested-code result
 * and an identifier-check target. Each of these views is keyed by fintoolid, and a missing
 * fintoolid becomes 0. The ISIN and NRD code are re-exposed under their own names with Description
 * labels.
 */
using Efir.DataHub.Models.Models.RUPrice;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{
	/// <summary>
	/// ExcludeFields names the inherited isin and nrd_code, while isincode and nrdcode below return
	/// the same values.
	/// </summary>
	[ExcludeFields("isin", "nrd_code")]
	public class RUPriceSecuritiesFieldsEx : SecuritiesFields, ICheckIdentifier, IRequestedCode, ICacheItem
	{
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		#endregion IRequestedCodes			

		#region ICacheItem
		/// <summary>
		/// A row without a fintoolid has no description; otherwise the text is fixed and does not
		/// depend on the row.
		/// </summary>
		public string GetDescription() =>
			!fintoolid.HasValue
			? null // как правило это когда есть ошибка при запросе данных
			: "Инструмент RuPrice";
		/// <summary>
		/// The primary and secondary ids are both fintoolid, with null mapped to 0, so a failed row
		/// reports 0 for each.
		/// </summary>
		public long GetPrimaryId() => this.fintoolid ?? 0;
		public string GetPrimaryName() => this.shortname_rus;
		public long GetSecondaryId() => this.fintoolid ?? 0;
		#endregion ICacheItem

		#region ICheckIdentifier
		/// <summary>
		/// ISIN инструмента
		/// </summary>
		[Description("ISIN инструмента")]
		public string isincode => base.isin;
		/// <summary>
		/// Код инструмента в НРД
		/// </summary>
		[Description("Код инструмента в НРД")]
		public string nrdcode => base.nrd_code;
		/// <summary>
		/// FoundType and IsValid are plain settable state; nothing in this class assigns them.
		/// </summary>
		public string FoundType { get; set; }
		public bool IsValid { get; set; }
		#endregion
	}
}
