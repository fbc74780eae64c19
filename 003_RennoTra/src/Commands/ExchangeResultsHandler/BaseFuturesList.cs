/*
 * Produces the list of base futures as a plain list update with no user settings: the provider
 * returns the rows, and the BaseFuturesListFields descriptors supply the columns.
 */
using System.Linq;
using System.Threading.Tasks;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Commands.BaseCommands;
using RennoTra.Models;
using RennoTra.Providers;
// ReSharper disable once UnusedType.Global

namespace RennoTra.Commands.ExchangeResultsHandler
{
    [CommandRole(CommandRole.ListUpdateCommand)]
    [Documentation(NameText = "Базовые фьючерсы",
        CommandNameSynonyms = "БазФьюч, base_futures",
        AdditionalText = @"<FilesTable.""Базовые фьючерсы.xlsx"">Формирует список базовых фьючерсов.@@BaseFuturesList.Table@@",
        ExampleText = @"@@BaseFuturesList.Table@@",
        RemarkText = "Выходная таблица БазФьюч включает следующие столбцы:@@BaseFuturesList.Remarks@@")]
    internal class BaseFuturesList : IListUpdateCommand
    {
        private readonly IMoexComProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        public BaseFuturesList(IMoexComProvider provider, IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }

        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var data = await _provider.GetBaseFuturesListAsync();
            var fields = await _fieldsProvider.GetFieldsAsync<BaseFuturesListFields>();
            // Only the field codes are passed, so every registered field becomes a column in
            // descriptor order and no captions or formats are set here. The data call and the
            // fields lookup are awaited one after the other, and an exception from either ends the
            // update.
            return new ListObjectUpdateOptions(data)
            {
                Fields = fields.Select(v => v.Code)
            };
        }
    }
}
