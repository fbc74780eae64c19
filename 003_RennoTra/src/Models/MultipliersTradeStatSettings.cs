
/*
 * Adds no members; it marks period-field settings as taking company codes.
 */
namespace RennoTra.Models
{
	public class MultipliersTradeStatSettings : ObjectsPeriodFieldsSettings, ICompaniesAddress
	{
	}
}
