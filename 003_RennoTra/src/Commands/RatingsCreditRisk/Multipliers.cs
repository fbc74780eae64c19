/*
 * Lists rating multipliers for the requested companies. The emitent provider is queried with the
 * codes, an optional date range and the unique-values flag. Rows are sorted by date and then by
 * instrument id, and the shared option builder combines them with the selected fields into list
 * update options.
 */
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Forms;
using RennoTra.Providers;

namespace RennoTra.Commands.RatingsCreditRisk
{
	#region Multipliers

	/// <summary>Мультипликаторы рейтингов.</summary>
	[CommandCustom("Мультипликаторы рейтингов",
		Parameters = new[]
		{
			"Q1: Код объекта*",
			"G1: Даты",
			"Q1: Неповторяющиеся значения"
		})]
	[CommandAlias("Мультипликаторы по рейтингам", "Мультипликаторы", "multiplying")]
	internal class Multipliers: BaseNonmodalCommand<IMultipliersSettingsForm, MultipliersSettings, MultipliersFieldsCmd>
	{
		private readonly IEmitentComProvider _provider;
		private readonly IUniversalFieldsProvider _fieldsProvider;

		public Multipliers(IEmitentComProvider provider, IUniversalFieldsProvider fieldsProvider)
		{
			_provider = provider;
			_fieldsProvider = fieldsProvider;
		}

		public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MultipliersSettings settings)
		{
			// The null-conditional access turns a missing date address into a null bound, so
			// either end of the range can be left open for the provider.
			var multipliers = await _provider.GetMultipliersByCompaniesAsync(settings.Codes, settings.DateFromValueAddress?.Value, settings.DateToValueAddress?.Value, settings.OnlyUniqueValues);
			var selectedMultipliers = multipliers.OrderBy(v => v.dt).ThenBy(v => v.fininstId);
			return CommandsExt.GetCommonOptions(_fieldsProvider.GetFields<MultipliersFieldsEx>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType), selectedMultipliers, settings);
		}
	}

	#endregion // Multipliers
}
