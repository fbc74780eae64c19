/*
 * Checks DFA instrument codes against the injected DFA instruments cache and produces list-object
 * update options. SetForm sets up the selection form with the DFA columns and the same cache
 * interface. GetUpdateOptionsAsync looks up the settings' codes in that cache.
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
	internal class CheckDfaIdentifiers : BaseNonmodalCommand<ISelectObjectsForm, CheckDfaIdentifiersSettings, CheckDfaIdentifiersFieldsCmd>
	{
		private readonly IDfaInstrumentsCache _dfaCache;
		private readonly IUniversalFieldsProvider _fieldsProvider;

		public CheckDfaIdentifiers(IDfaInstrumentsCache dfaCache, IUniversalFieldsProvider fieldsProvider)
		{
			_dfaCache = dfaCache;
			_fieldsProvider = fieldsProvider;
		}

		protected override void SetForm(ISelectObjectsForm form, CheckDfaIdentifiersSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.SetColumns<DfaCommonDataFieldsEx>();
			form.ResolveCache<IDfaInstrumentsCache>();
		}

		public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CheckDfaIdentifiersSettings settings)
		{
			// The cache lookup is synchronous, so the result below is wrapped with Task.FromResult
			// instead of being awaited.
			var items = _dfaCache.CheckIdentifiers(settings.Codes);

			return Task.FromResult(CommandsExt.GetCommonOptions(CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<DfaCommonDataFieldsEx>(), settings.SelectedFields, settings.HeaderType), items, settings));
		}
	}
}
