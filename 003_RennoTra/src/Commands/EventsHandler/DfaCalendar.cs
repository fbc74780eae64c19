/*
 * Fills a DFA calendar table: the settings' instrument ids, event types, date range and
 * show-default flag go straight to the DFA provider. The result becomes table update options
 * through the shared GetCommonOptions, and the fields provider is handed to the base class.
 */
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.EventsHandler
{
    internal class DfaCalendar : BaseUniversalFormCommand<DfaCalendarSettings, DfaCalendarFieldsCmd>
    {
        private readonly IDfaProvider _dfaProvider;

        public DfaCalendar(IDfaProvider dfaProvider, IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _dfaProvider = dfaProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(DfaCalendarSettings settings)
        {
            // Each setting is read through its Value with no defaults here, so null dates or ids
            // reach the provider unchanged.
            var data = await _dfaProvider.GetCalendarAsync(settings.InstrumentTypedIds.Value,
                                                           settings.EventTypes.Value,
                                                           settings.DateFromValueAddress.Value,
                                                           settings.DateToValueAddress.Value,
                                                           settings.IsShowDefault.Value);

            return this.GetCommonOptions(data, settings);
        }

    }
}
