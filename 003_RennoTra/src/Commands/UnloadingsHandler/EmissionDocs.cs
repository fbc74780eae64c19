/*
 * Loads emission documents for the requested codes, from either the Dfa provider or the info
 * provider depending on IsDfa, and turns them into hyperlink-capable table rows. SetForm gives the
 * settings callbacks that open the two field-list commands. A local CommonOptions maps the raw
 * rows to the chosen hyperlink model, stamps the header type on each row and builds the update
 * options. A selected link column is handled specially.
 */
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class EmissionDocs : BaseNonmodalCommand<IEmissionDocsSettingsForm, EmissionDocsSettings, EmissionDocsFieldsCmd>
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IInfoComProvider _infoComProvider;
        private readonly IDfaProvider _dfaProvider;
        private readonly IEfirMapper _mapper;

        public EmissionDocs(IUniversalFieldsProvider fieldsProvider, IInfoComProvider infoComProvider, IDfaProvider dfaProvider, IEfirMapper mapper)
        {
            _fieldsProvider = fieldsProvider;
            _infoComProvider = infoComProvider;
            _dfaProvider = dfaProvider;
            _mapper = mapper;
        }       

        protected override void SetForm(IEmissionDocsSettingsForm form, EmissionDocsSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
        {
            // These callbacks let the settings open either field list later; the command runs only
            // when a callback is invoked.
            settings.EmissionDocsFieldsCmd = () => RunCommand<EmissionDocsFieldsCmd>();
            settings.DfaEmissionDocsFieldsCmd = () => RunCommand<DfaEmissionDocsFieldsCmd>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(EmissionDocsSettings settings)
        {
            ListObjectUpdateOptions<T> CommonOptions<T>(System.Collections.Generic.IEnumerable<object> data) where T : IHyperlink
            {
                // When HeaderType is null, each row is stamped with the type's default value
                // instead.
                var data2 = _mapper.MapCollection<T>(data).ForEach(d => d.HeaderType = settings.HeaderType ?? default);
                var selectedFieldsData = CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<T>(), settings.SelectedFields, settings.HeaderType);
                // Index of the first selected code equal to link, ignoring case, or -1 if there is
                // none. For example, codes name, LINK, date give 1. The index is applied to
                // Formats, so both lists must be in the same order.
                var linkCodecOrder = selectedFieldsData.Codes.Select((s, i) => new { s, i }).FirstOrDefault(x => string.Equals(x.s, "link", StringComparison.OrdinalIgnoreCase))?.i ?? -1;
                var formats = selectedFieldsData.Formats.ToList();
                if (linkCodecOrder != -1)
                {
                    // The link column gets no number format, and its presence forces the list
                    // object to be rebuilt.
                    formats[linkCodecOrder] = null;
                }

                return new ListObjectUpdateOptions<T>(data2)
                {
                    FirstCellAddress = settings.FirstCellAddress,
                    ForceRecreateListObject = linkCodecOrder != -1,
                    IgnoreArrayCompatibility = true,
                    Fields = settings.SelectedFields,
                    FieldsWidth = selectedFieldsData.Widths,
                    Captions = selectedFieldsData.Captions,
                    Formats = formats,
                    HeaderType = settings.HeaderType
                };
            }

            if (settings.IsDfa)
            {
                var data = await _dfaProvider.GetEmissionDocsAsync(settings.Codes);
                return CommonOptions<DfaEmissionDocsFieldsHyperEx>(data);
            }
            var data2 = await _infoComProvider.GetEmissionDocsAsync(settings.Codes);
            return CommonOptions<EmissionDocsFieldsHyperEx>(data2);
        }
    }
}
