/*
 * Checks indicator codes against the indexes cache and builds list-object update options from the
 * results. SetForm prepares the selection form with the index columns and resolves the same cache
 * type that the constructor receives. GetUpdateOptionsAsync runs the lookup synchronously and
 * returns a completed task.
 */
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Forms;
using RennoTra.Models;
using DataHubAdapter;
using RennoTra.Providers;
using System;

namespace RennoTra.Commands.SearchHandler
{
	internal class CheckIndicatorsIdentifiers : BaseNonmodalCommand<ISelectObjectsForm, CheckIndicatorsSettings, IndicatorListFieldsDictionary>
	{
		private readonly IIndexesCache _indexesCache;
		private readonly IUniversalFieldsProvider _fieldsProvider;

		public CheckIndicatorsIdentifiers(IIndexesCache indexesCache, IUniversalFieldsProvider fieldsProvider) 
		{
			_indexesCache = indexesCache;
			_fieldsProvider = fieldsProvider;
		}

		protected override void SetForm(ISelectObjectsForm form, CheckIndicatorsSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.SetColumns<IndexesFieldsEx>();
			form.ResolveCache<IIndexesCache>();
		}

		public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CheckIndicatorsSettings settings)
		{
			var items = _indexesCache.CheckIdentifiers(settings.Codes);

			// The index field definitions are combined with SelectedFields and HeaderType from the
			// settings, then passed with the found items and the settings to GetCommonOptions.
			return Task.FromResult(CommandsExt.GetCommonOptions(CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<IndexesFieldsEx>(), settings.SelectedFields, settings.HeaderType), items, settings));
		}
	}
}
