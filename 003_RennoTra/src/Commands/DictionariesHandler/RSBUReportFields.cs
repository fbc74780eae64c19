/*
 * Shows a modal form for RSBU settings, then builds the list from RsbuFields resources. Widths and
 * captions come from RsbuReportFields, with captions in the chosen language. Nothing is awaited,
 * so the options come back in a completed task.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System.Linq;
using System;
using System.Threading.Tasks;
using Common;

namespace RennoTra.Commands.DictionariesHandler
{
    class RSBUReportFields : BaseCommandWithSettings<RsbuFieldsSettings>, ICommandWithForm
    {
        private readonly IResourceFieldsProvider _provider;
        public RSBUReportFields(IResourceFieldsProvider provider) => _provider = provider;

        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            return ShowModalForm<IRsbuFieldsSettingsForm>(binding);
        }

        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RsbuFieldsSettings settings)
        {
            var fields = _provider.GetFields<RsbuReportFields>();
            var options = new ListObjectUpdateOptions<RsbuFields>(_provider.GetFields<RsbuFields>())
            {
                FieldsWidth = fields.GetWidths(),
                Captions = fields.Select(v => v.GetCaption(settings.Language)),
                CaptionsUsage = settings.ModelFieldsView == ModelFieldsView.Russian ? DataUsage.Dictionary : DataUsage.Data,
                NewListObjectAction = listObj => listObj.ListColumns.Last().Range.Columns.AutoFit()
            };

            return Task.FromResult<ListObjectUpdateOptions>(options);
        }
    }
}
