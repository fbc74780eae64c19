/*
 * Lists the underlying assets of the derivatives market in one provider call, with columns taken
 * from the DerivativesUderlyingAssetFields descriptors and nothing the user can configure.
 */
using System.Linq;
using System.Threading.Tasks;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Commands.BaseCommands;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    [CommandRole(CommandRole.ListUpdateCommand)]
    [Documentation(NameText = "Базовые активы срочного рынка",
        AdditionalText = @"<FilesTable.""Базовые активы срочного рынка.xlsx"">Формирует список базовых активов срочного рынка.@@DerivativeBaseAssets.Form@@",
        ExampleText = @"@@DerivativeBaseAssets.Table@@",
        RemarkText = @"Выходная таблица Базовые_активы_срочного_рынка включает следующие столбцы:
@@DerivativeBaseAssets.Remarks@@")]
    internal class DerivativeBaseAssets: IListUpdateCommand
    {
        private readonly IMoexProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        public DerivativeBaseAssets(IMoexProvider provider, IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }

        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var data = await _provider.GetDerivativeUnderlyingAssetsAsync();
            var fields = await _fieldsProvider.GetFieldsAsync<DerivativesUderlyingAssetFields>();
            // There is no field selection, so every descriptor of the type is requested as a
            // column, listed by code in the order the fields provider returns them. If the
            // provider call throws, the await rethrows and no options are built.
            return new ListObjectUpdateOptions(data)
            {
                Fields = fields.Select(v => v.Code)
            };
        }
    }
}
