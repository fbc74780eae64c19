/*
 * Requests corporate investment class rows from the risk provider using values read from the
 * settings. The rows are then shaped into update options with the CorpInvestClassFieldsEx field
 * model.
 */
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class CorpInvestClass : BaseUniversalFormCommand<CorpInvestClassSettings, CorpInvestClassFieldsCmd>
    {
        private readonly IRiskComProvider _provider;

        public CorpInvestClass(IRiskComProvider provider, IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _provider = provider;
        }       

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CorpInvestClassSettings settings)
        {
            // Each argument is the Value of a settings property. Companies, date, actual date,
            // credit quality and the IsConsider214FZ flag are forwarded in this fixed order.
            var values = await _provider.CorpInvestClassAsync(settings.CompaniesValueAddress.Value, settings.DateValueAddress.Value, settings.ActualDateValueAddress.Value, settings.CreditQualityValueAddress.Value, settings.IsConsider214FZ.Value);
            return this.GetCommonOptions<CorpInvestClassFieldsEx>(values, settings);
        }
    }
}
