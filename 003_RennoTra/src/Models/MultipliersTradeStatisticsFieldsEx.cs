/*
 * Adds the same request-tracking members and Russian and NRD short and full names to the
 * MultipliersTradeStatisticsFields row as MultipliersFieldsEx adds to the plain multipliers row.
 * Both also implement IMultipliersCompany.
 */
using Efir.DataHub.Models.Models.Emitent;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class MultipliersTradeStatisticsFieldsEx : MultipliersTradeStatisticsFields, IRequestedCode,IMultipliersCompany
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Returns the inherited fininstId unchanged, so these rows share an id scheme with
		/// MultipliersFieldsEx.
		/// </summary>
		public long GetSecondaryId() => fininstId;
		[Description("Краткое наименование")]
		public string ShortName_RUS { get; set; }
		[Description("Полное наименование")]
		public string FullName_RUS { get; set; }
		[Description("Краткое наименование НРД")]
		public string ShortName_RUS_NRD { get; set; }
		[Description("Полное наименование НРД")]
		public string FullName_RUS_NRD { get; set; }
		#endregion IRequestedCode		
	}
}
