/*
 * Builds a table of bond auction data for a date range, fetched from the bond provider and ordered
 * before it is shaped into table options. GetDefaultSettings sets the start date to yesterday, and
 * GetUpdateOptionsAsync reuses that value when the settings carry no start date. The selected
 * fields and the header type then decide the columns and captions.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Bond;
using NetOffice.ExcelApi;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.EventsHandler
{
    class BondAuctionData : BaseNonmodalCommand<IAuctionSettingsForm, AuctionSettings, AuctionDataFieldsCmd>
    {
        private readonly IBondComProvider _bondProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public BondAuctionData(IBondComProvider bondProvider, IUniversalFieldsProvider fieldsProvider)
        {
            _bondProvider = bondProvider;
            _fieldsProvider = fieldsProvider;
        }

        protected override AuctionSettings GetDefaultSettings(Worksheet worksheet = null)
        {
            return new AuctionSettings
            {
                HeaderType = HeaderTypes.Description,
                DateFromValueAddress = new ValueAddress<DateTime?>
                {
                    Value = DateTime.Today.ToUnspecified().AddDays(-1)
                }
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(AuctionSettings settings)
        {
            // The start date falls back to yesterday when unset. The end date is passed as it is,
            // so it may be null.
            var result = await _bondProvider.AuctionDataAsync(
                settings.DateFromValueAddress.Value ?? GetDefaultSettings().DateFromValueAddress.Value.Value,
                settings.DateToValueAddress.Value);

            // A null provider result gives null options, not an empty table.
            if (result == null)
            {
                return null;
            }

            // Newest begdist_date first, then country descending, then security type and nickname
            // ascending.
            var resultSorted = result
                .OrderByDescending(v => v.begdist_date)
                .ThenByDescending(v => v.Country)
                .ThenBy(v => v.SecurityType)
                .ThenBy(v => v.NickName);

            var selected = _fieldsProvider.GetFields<AuctionDataFieldsEx>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType);

            return selected.GetCommonOptions(resultSorted, settings);
        }
    }
}
