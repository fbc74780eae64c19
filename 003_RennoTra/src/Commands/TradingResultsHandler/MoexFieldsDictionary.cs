/*
 * Lists MOEX history columns for one engine and market chosen in a modal settings form. ShowForm
 * opens that form for the bound table. GetUpdateOptionsAsync then loads all history columns, wraps
 * each row in MoexHistoryColumn and keeps those matching settings.Engine and settings.Market.
 * Three fixed columns are shown: code, short Russian name and full Russian description.
 */
using Common;
using DataHubAdapter;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.TradingResultsHandler
{
    class MoexFieldsDictionary : BaseCommandWithSettings<MoexFieldsSettings>, ICommandWithForm
    {
        private readonly IMoexProvider _moexProvider;
        public MoexFieldsDictionary(IMoexProvider moexProvider)
        {
            _moexProvider = moexProvider;
        }

        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            return ShowModalForm<IMoexFieldsSettingsForm>(binding);
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MoexFieldsSettings settings)
        {
            var response = await _moexProvider.GetHistoryColumnsAsync();
            // A null provider response ends the method with null options; no table options are
            // built.
            if (response == null)
            {
                return null;
            }

            var fields = response.Select(row => new MoexHistoryColumn(row))
                .GetEngineMarketFields(settings.Engine, settings.Market);


            // Fields and Captions are paired by position, so adding a column means adding to both
            // arrays at the same index.
            var options = new ListObjectUpdateOptions<MoexHistoryColumn>(fields)
            {
                Fields = new string[]
                {
                    nameof(MoexHistoryColumn.Code),
                    nameof(MoexHistoryColumn.NameRus),
                    nameof(MoexHistoryColumn.FullNameRus),
                },
                Captions = new string[]
                {
                    "Код поля",
                    "Краткое наименование",
                    "Подробное описание"
                },
                AutoFitColumns = true
            };

            return options;
        }
    }
}
