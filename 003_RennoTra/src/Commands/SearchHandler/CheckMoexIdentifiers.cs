/*
 * Checks MOEX security codes against the injected MOEX securities cache and builds list-object
 * update options. SetForm sets the selection form's securities columns and resolves the same cache
 * type. GetUpdateOptionsAsync looks up the settings' codes in that cache and returns an already
 * completed task.
 */
using System.Threading.Tasks;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Forms;
using RennoTra.Models;
using DataHubAdapter;
using RennoTra.Providers;
using System;

namespace RennoTra.Commands.SearchHandler
{
	internal class CheckMoexIdentifiers : BaseNonmodalCommand<ISelectObjectsForm, CheckMoexSecuritiesSettings, MoexSecuritiesFieldsCmd>
	{
		private readonly IMoexSecuritiesCache _moexSecuritiesCache;
		private readonly IUniversalFieldsProvider _fieldsProvider;

		public CheckMoexIdentifiers(IMoexSecuritiesCache moexSecuritiesCache, IUniversalFieldsProvider fieldsProvider)
		{
			_moexSecuritiesCache = moexSecuritiesCache;
			_fieldsProvider = fieldsProvider;
		}

		protected override void SetForm(ISelectObjectsForm form, CheckMoexSecuritiesSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.SetColumns<SecuritiesFieldsEx>();
			form.ResolveCache<IMoexSecuritiesCache>();
		}

		public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CheckMoexSecuritiesSettings settings)
		{
			var foundIdentifierItems = _moexSecuritiesCache.CheckIdentifiers(settings.Codes);

			// This uses the same SecuritiesFieldsEx column type as SetForm, so the fields offered
			// on the form and the fields combined here come from one definition.
			return Task.FromResult(CommandsExt.GetCommonOptions(CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<SecuritiesFieldsEx>(), settings.SelectedFields, settings.HeaderType), foundIdentifierItems, settings));
		}
	}
}
