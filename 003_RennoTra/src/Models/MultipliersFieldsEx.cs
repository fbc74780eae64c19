/*
 * Extends the MultipliersFields row with the IRequestedCode members, so each row can carry the
 * code and type it was requested by, an error text and an empty flag. It also adds Russian and NRD
 * short and full names, labelled through Description attributes.
 */
using Efir.DataHub.Models.Models.Emitent;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class MultipliersFieldsEx : MultipliersFields, IRequestedCode,IMultipliersCompany
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// The secondary id is the inherited fininstId, returned directly with no null fallback.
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
