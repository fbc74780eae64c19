/*
 * Lists rating scale values for the date in the settings, each tagged with the Russian short name
 * of its scale. The values are sorted by that name and then by rating level. Scales and values are
 * requested one after the other, and values are mapped through IEfirMapper. Columns come from the
 * user's field selection. A new table gets fixed widths for the full-name and description columns
 * when those are selected.
 */
using RennoTra.Providers;
using DataHubAdapter;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Efir.DataHub.Models.Models.Rating;
using NetOffice.ExcelApi;
using RennoTra.Models.Ratings;

namespace RennoTra.Commands.TradingResultsHandler
{
    class ScaleValues : BaseUniversalFormCommand<ScaleValuesSettings, ScaleValuesFieldsCmd>
    {
        private readonly IRatingApi _ratingApi;
        private readonly IEfirMapper _mapper;

        public ScaleValues(IRatingApi ratingApi, IEfirMapper mapper, IUniversalFieldsProvider fieldsProvider)
            : base(fieldsProvider)
        {
            _ratingApi = ratingApi;
            _mapper = mapper;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ScaleValuesSettings settings)
        {
            IQueryResult<IEnumerable<ScaleFields>> scales = await _ratingApi.ListScalesAsync();

            IQueryResult<IEnumerable<ScaleValueFields>> response = await _ratingApi.ListScaleValuesAsync(settings.DateValueAddress.Value);
            // ToDictionary throws if two scales share an id; a value whose scale_id is not found
            // gets a null short name, which sorts first.
            Dictionary<int, ScaleFields> scalesById = scales.Value.ToDictionary(s => s.id);

            List<ScaleValueFieldsEx> mapped = response.Value
                .Select(sv =>
                {
                    ScaleValueFieldsEx item = _mapper.Map<ScaleValueFieldsEx>(sv);
                    item.ScaleShortName_Rus = scalesById.GetValueOrDefault(sv.scale_id)?.shortname_rus;
                    return item;
                })
                .OrderBy(v => v.ScaleShortName_Rus)
                .ThenBy(v => v.rating_level)
                .ToList();

            var selected = GetCommandFields()
                .GetSelected(settings.SelectedFields);

            CommandsExt.SelectedTuple columns = CommandsExt.GetSelectedTuple(selected, settings.SelectedFields, settings.HeaderType);
            ListObjectUpdateOptions options = CommandsExt.GetCommonOptions(columns, mapped, settings);
            options.AutoFitColumns = true;

            List<string> captions = columns.Captions.ToList();
            List<string> codes = columns.Codes.ToList();
            // IndexOf returns -1 for fields that are not selected; the captured indices rely on
            // Captions and Codes being in the same order.
            int descriptionIndex = codes.IndexOf(nameof(ScaleValueFields.description));
            int fullnameRusIndex = codes.IndexOf(nameof(ScaleValueFields.fullname_rus));

            // Columns are addressed by caption, taken at the same index as the matching code.
            options.NewListObjectAction = (ListObject listObject) =>
            {
                if (fullnameRusIndex != -1)
                {
                    listObject.SetColumnsWidth(100, captions[fullnameRusIndex]);
                }
                if (descriptionIndex != -1)
                {
                    listObject.SetColumnsWidth(200, captions[descriptionIndex]);
                    listObject.SecColumnWordWrap(captions[descriptionIndex], true);
                }
            };

            return options;
        }
    }
}
