/*
 * Extends the scoring Subsection with company short name, SPARK id, INN, OGRN and a nullable
 * FininstId. It also carries request-tracking members and implements IRequestedWithId and
 * ICompanyInfo.
 */
using Efir.DataHub.Models.Models.Scoring;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class RatingContributionSection : Subsection, IRequestedWithId, IRequestedCode,ICompanyInfo
	{
		public string company_shortname { get; set; }
		public long? company_sparkid { get; set; }
		public string company_inn { get; set; }
		public string company_ogrn { get; set; }
		public long? FininstId { get; set; }
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Keyed by FininstId; null gives 0.
		/// </summary>
		public long GetSecondaryId() => FininstId ?? 0;
	}
}
