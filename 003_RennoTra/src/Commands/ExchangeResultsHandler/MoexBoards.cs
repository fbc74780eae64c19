/*
 * Lists the exchange's trading boards as a configurable command. The settings form offers the
 * BoardField columns for selection. GetUpdateOptionsAsync fetches all boards, keeps the selected
 * fields under the chosen header type, and builds list options that auto-fit column widths.
 */
using System.Threading.Tasks;
using DataHubAdapter;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using RennoTra.Commands.BaseCommands;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    [CommandRole(CommandRole.NonmodalCommand, CommandRole.ConfigurableCommand)]
    [Documentation(NameText = "Режимы торгов Московской Биржи",
        CommandNameSynonyms = "РежимыТоговМоскБиржи, BOARDSMOEX",
        AdditionalText = @"<FilesTable.""Режимы торгов.xlsx"">Получает информацию о режимах торгов Московской Биржи.@@MoexBoards.Form@@",
        RemarkText = @"Выходная таблица Режимы_торгов_Московской_биржи включает следующие столбцы:
@@MoexBoards.Remarks@@
",
        ExampleText = @"@@MoexBoards.Table@@
@@FieldsExamples.MinCommonExmaple()@@
")]
    internal class MoexBoards : BaseNonmodalCommand<IGenericFieldsFormNonModal, MoexBoardsSettings, MoexBoardsFieldsCmd>
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IMoexProvider _boardsProvider;

        public MoexBoards(IMoexProvider boardsProvider,
                          IUniversalFieldsProvider fieldsProvider)
        {
            _boardsProvider = boardsProvider;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, MoexBoardsSettings settings, Worksheet worksheet)
        {
            // The form and the output use the same descriptor type, so every field the user can
            // tick is one that GetSelectedTuple can resolve.
            form.SetColumns<BoardField>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MoexBoardsSettings settings)
        {
            var data = await _boardsProvider.GetBoardsAsync();
            var fields = _fieldsProvider.GetFields<BoardField>()
                                        .GetSelectedTuple(settings.SelectedFields, settings.HeaderType);
            var result = fields.GetCommonOptions(data, settings);
            // This is set after GetCommonOptions because that call is what creates the options
            // object.
            result.AutoFitColumns = true;

            return result;
        }
    }

    
}
