/*
 * Shows the digital financial asset categories directory through the universal form command, which
 * gets the field provider from the base constructor and builds the table from the settings.
 */
using RennoTra.Models;
using System.Threading.Tasks;
using System.ComponentModel;
using RennoTra.Providers;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// Справочник категорий ЦФА
    /// </summary>
    [Description("Справочник категорий ЦФА")]
    internal class DfaCategories: BaseUniversalFormCommand<DfaCategorySettings, DfaCategoryFieldsCmd>
    {
        private readonly IDfaProvider _dfaProvider;

        public DfaCategories(IDfaProvider dfaProvider, IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _dfaProvider = dfaProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(
            DfaCategorySettings settings)
        {
            // The provider's category list goes unchanged to the base GetCommonOptions, which
            // shapes it by the selected fields.
            var data = await _dfaProvider.GetCategoriesDictionaryAsync();
            return GetCommonOptions(data, settings);
        }
    }
}
