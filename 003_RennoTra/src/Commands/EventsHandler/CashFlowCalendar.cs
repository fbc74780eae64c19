/*
 * Fetches a cash flow calendar for a set of instruments and event types from the bond provider and
 * turns the records into table options. Every filter (the date range, the sort field, the cash
 * flow date, default display and zero payments after default) is read from the Value of a settings
 * entry and passed straight through.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System;
using System.Threading.Tasks;

namespace RennoTra.Commands.EventsHandler
{
    class CashFlowCalendar : BaseUniversalFormCommand<CashFlowCalendarSettings, CashFlowCalendarFieldsCmd>
    {
        private readonly IBondComProvider _bondComProvider;

        public CashFlowCalendar(
            IBondComProvider bondComProvider,
            IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _bondComProvider = bondComProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CashFlowCalendarSettings settings)
        {
            var records = await _bondComProvider.GetCashFlowCalendarAsync(
                settings.Instruments.Value,
                settings.EventTypes.Value,
                settings.ZeroPaymentAfterDefault.Value,
                settings.DateFromValueAddress.Value,
                settings.DateToValueAddress.Value,
                settings.SortField.Value,
                settings.CashFlowDateValueAddress.Value,
                settings.IsShowDefault.Value);

            // Column selection and headers come from the fields provider passed to the base
            // constructor.
            return this.GetCommonOptions(records, settings);
        }
    }
}
