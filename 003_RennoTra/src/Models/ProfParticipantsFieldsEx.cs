/*
 * Leaves ProfParticipantsFields unchanged except that its ExcludeFields attribute names companyid.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
	[ExcludeFields("companyid")]
	public class ProfParticipantsFieldsEx : ProfParticipantsFields
	{
	}
}
