/*
 * Implements ICompanyInfo over RatingContribution explicitly. Each interface property reads and
 * writes the inherited company field of the same name, so a write through the interface also
 * changes the base row.
 */
using Efir.DataHub.Models.Models.Scoring;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class RatingContributionEx : RatingContribution, ICompanyInfo
	{
		/// <summary>
		/// The explicit form keeps these accessors off the class's public surface; they are reached
		/// only through an ICompanyInfo reference.
		/// </summary>
		string ICompanyInfo.company_shortname { get => base.company_shortname; set => base.company_shortname = value; }
		long? ICompanyInfo.company_sparkid { get => base.company_sparkid; set => base.company_sparkid = value; }
		string ICompanyInfo.company_inn { get => base.company_inn; set => base.company_inn = value; }
		string ICompanyInfo.company_ogrn { get => base.company_ogrn; set => base.company_ogrn = value; }
	}
}
