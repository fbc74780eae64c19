/*
 * Shows the trade statistics used for rating multipliers. Before use, the settings form resolves
 * the companies cache and gets the columns of the same fields type that the update uses. On
 * update, the provider returns statistics for the codes between two dates. These are ordered by
 * date, then by instrument id, then by tool id, and passed with the selected fields to the shared
 * option builder.
 */
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Forms;
using RennoTra.Providers;
using DataHubAdapter;

namespace RennoTra.Commands.RatingsCreditRisk
{
	#region MultipliersTradeStat

	/// <summary>Торговая статистика, используемая для расчета мультипликаторов рейтингов.</summary>
	[CommandCustom("Торговая статистика мультипликаторов рейтинга")]
	[CommandAlias("Статистика по мультипликаторам", "МультипликаторыСтатистика")]
	internal class MultipliersTradeStat: BaseNonmodalCommand<IObjectsPeriodFieldsSettingsForm, MultipliersTradeStatSettings, MultipliersTradeStatFieldsCmd>
	{
		private readonly IEmitentComProvider _provider;
		private readonly IUniversalFieldsProvider _fieldsProvider;

		public MultipliersTradeStat(IEmitentComProvider provider, IUniversalFieldsProvider fieldsProvider)
		{
			_provider = provider;
			_fieldsProvider = fieldsProvider;
		}

		protected override void SetForm(IObjectsPeriodFieldsSettingsForm form, MultipliersTradeStatSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.ResolveCache<ICompaniesCache>();
			form.SetColumns<MultipliersTradeStatisticsFieldsEx>();
		}

		public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MultipliersTradeStatSettings settings)
		{
			// Both date addresses are read without null checks, so each must be set before this
			// runs; a null address throws here.
			var multipliers = await _provider.GetMultipliersTradeStatisticsAsync(settings.Codes, settings.DateFromValueAddress.Value, settings.DateToValueAddress.Value);
			// The extra ordering by tool id keeps rows in a stable order when one instrument has
			// several tools on the same date.
			var selectedMultipliers = multipliers.OrderBy(v => v.dt).ThenBy(v => v.fininstId).ThenBy(v => v.fintoolId);
			return CommandsExt.GetCommonOptions(_fieldsProvider.GetFields<MultipliersTradeStatisticsFieldsEx>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType), selectedMultipliers, settings);
		}
	}

	#endregion // MultipliersTradeStat
}
