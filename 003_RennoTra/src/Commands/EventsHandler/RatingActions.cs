/*
 * Loads rating history actions into a worksheet table under a grouped two-level header.
 * GetUpdateOptionsAsync checks the settings against the known organization roles, replaces an
 * invalid end date with now and builds the history request. It then assembles the table options:
 * selected columns, captions, a date sort, and actions that style the rows and write merged group
 * headings into row 1 above a table starting at A2. When a request exists, a page fetcher queries
 * the rating provider, can append last known ratings, maps and sorts by date descending, filters
 * by object type and passes the rows to paging. SetHeaderDataAndMerge turns the one-row group
 * array into merged cells with alternating stripes.
 */
using Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using DataHubAdapter;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.EventsHandler
{
    class RatingActions : BaseNonmodalCommand<IRatingActionsSettingsForm, RatingActionsSettings, RatingActionFieldsCmd>, IPagingCommand
    {
        private readonly Log.IAddInLogger _log;
        private readonly IRatingComProvider _ratingComProvider;
        private readonly IResourceFieldsProvider _resourceFieldsProvider;
        private readonly IEfirMapper _mapper;
        private readonly DataHubAdapter.IRatingApi _ratingApi;
        private readonly IInfoComProvider _infoComProvider;

        public RatingActions(Log.IAddInLogger log, IRatingComProvider ratingProvider, IResourceFieldsProvider resourceFieldsProvider,
                             IEfirMapper mapper, DataHubAdapter.IRatingApi ratingApi,
                             IInfoComProvider infoComProvider)
        {
            _log = log;
            _ratingComProvider = ratingProvider;
            _resourceFieldsProvider = resourceFieldsProvider;
            _mapper = mapper;
            _ratingApi = ratingApi;
            _infoComProvider = infoComProvider;
        }

        /// <summary>
        /// The default period starts one year before today. No end date is set, so GetRequest falls
        /// back to the current UTC date.
        /// </summary>
        protected override RatingActionsSettings GetDefaultSettings(Worksheet worksheet)
        {
            var today = DateTime.Today.ToUnspecified();
            return new RatingActionsSettings
            {
                DateFromValueAddress = new ValueAddress<DateTime?>(today.AddYears(-1))
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RatingActionsSettings settings)
        {
            // Only roles defined in the OrgRoles enum go into the cache that the role setting is
            // checked against.
            var roleIds = EnumExtensions.GetEnumItems<OrgRoles>().Select(v => v.Val).ToHashSet();

            var rolesCache = SimpleCacheFactory.CreateOrgRolesCache((await _infoComProvider.GetOrgRolesAsync()).Where(v => roleIds.Contains((OrgRoles)v.id)));
            SettingsValidator.EnsureOrgRoles(settings.RolesValueAddress, rolesCache);
            SettingsValidator.EnsureValidPeriod(settings);SettingsValidator.EnsureSelectedFields(settings);
            // An invalid end date is logged as a warning and replaced by the current local time;
            // the update goes on.
            if (!SettingsValidator.TryValidateDateTo(settings, out var message))
            {
                _log.Warn($"Рейтинговые действия: {message} ({settings.DateToValueAddress.Value}). В качестве конечной использована текущая дата");
                settings.DateToValueAddress.Value = DateTime.Now;
            }

            var request = GetRequest(settings);

            var fieldDefinitions = _resourceFieldsProvider.GetFields<RatingActionField>();

            // topHeaderData holds a group name only in the first column of each run of equal
            // groups, and later columns stay null, which SetHeaderDataAndMerge reads as
            // continuations. Example: groups A, A, B give {A, null, B}.
            string lastFieldGroup = "";
            var englishHeaders = settings.HeaderType == HeaderTypes.English;
            var selectedFields = fieldDefinitions.GetSelected(settings.SelectedFields);
            var cols = settings.SelectedFields.Length;
            var topHeaderData = new object[1, cols];
            selectedFields.ForEach((fieldDefinition, i) =>
            {
                string newGroup = englishHeaders ? fieldDefinition.GroupEng : fieldDefinition.GroupRus;
                // Each group is compared only with the previous column's group, so a group that
                // comes back after another one starts a new heading.
                if (!newGroup.Equals(lastFieldGroup))
                    topHeaderData[0, i] = lastFieldGroup = newGroup;
            });

            var selectedTuple = selectedFields.GetSelectedTuple(settings.HeaderType);

            // FirstCellAddress A2 leaves row 1 free for the merged group headings written in
            // FinalAction.
            var opts = new ListObjectUpdateOptions<RatingsHistoryFieldsEx>
            {
                ForceRecreateListObject = settings.SelectedFields.ContainsInvariant("press_release"), // для перезаполнения RTF поля
                Fields = settings.SelectedFields,
                FieldsWidth = selectedTuple.Widths,
                Captions = selectedTuple.Captions,
                Tooltips = selectedTuple.Tooltips,
                HeaderType = settings.HeaderType,
                TooltipsUsage = settings.GetTooltipsUsage(),
                Sort = GetRaSortDefinition(settings, fieldDefinitions),
                FirstCellAddress = "A2",
                IgnoreArrayCompatibility = true,
                AutoFitColumns = true,

                Formats = selectedTuple.Formats,
                FinalAction = (newListObject) => 
                {
                    // Row 1 is unmerged and cleared before writing, so headings from an earlier
                    // column layout do not remain.
                    var sheet = newListObject.Parent as Worksheet;
                    var topHeaderCellRange = sheet.Range("A1");
                    topHeaderCellRange.EntireRow.Cells.UnMerge();
                    topHeaderCellRange.EntireRow.Clear();
                    SetHeaderDataAndMerge(topHeaderCellRange, topHeaderData, newListObject.TableStyle as TableStyle);
                },
                NewListObjectAction = (newListObject) =>
                {
                    // Alerts are suppressed while rows are resized. DataBodyRange is null for an
                    // empty table, and then nothing changes; otherwise data rows take the header
                    // row height and top alignment.
                    using (new AlertsDisabler(() => newListObject.Application))
                    {
                        if (newListObject.DataBodyRange != null)
                        {
                            newListObject.DataBodyRange.RowHeight = newListObject.HeaderRowRange.RowHeight;
                            newListObject.DataBodyRange.VerticalAlignment = XlVAlign.xlVAlignTop;
                        }
                    }
                }
            };

            // Without a request no PageFetcher is attached, and the options carry only the layout.
            if (request == null)
                return opts;
            
            opts.PageFetcher = async (binding, opts, _) =>
            {
                // The whole history comes from one call. An unsuccessful response is logged and
                // the fetcher returns without calling FinishPaging.
                var response = await _ratingComProvider.GetRatingsHistory(request);
                if (response.Unsuccessful(_log, nameof(GetUpdateOptionsAsync)))
                    return;

                var existing = await GetExistingIfNeedAsync(settings, response.Value);
                // Last known ratings are appended after the fetched rows, and all rows are then
                // sorted by dt descending, so their place depends only on date. The object-type
                // filter and the EnglishHeaders flag apply to the mapped rows.
                var rows = response.Value.Concat(existing)
                    .MapTo<RatingsHistoryFieldsEx>(_mapper)
                    .OrderByDescending(v => v.dt)
                    .Where(v => FilterByObjType(v, settings.RatingObjType)).ForEach(row => row.EnglishHeaders = englishHeaders);
                FinishPaging(binding, opts, rows);
            };

            return opts;
        }


        static SortDefinition GetRaSortDefinition(RatingActionsSettings settings, IEnumerable<RatingActionField> fieldDefinitions)
        {
            var sortFields = new List<SortFieldDefinition>();
            // The sort column is found by the DT field code but named for the header type, so it
            // matches the caption shown. Without a DT field the sort has no fields.
            var dtField = fieldDefinitions.FirstOrDefault(f => f.Code == "DT");
            if (dtField != null)
                sortFields.Add(new SortFieldDefinition
                {                    
                    ColumnName = GetColName(dtField, settings.HeaderType),
                    CustomOrder = 0,
                    DataOption = XlSortDataOption.xlSortNormal,
                    Order = XlSortOrder.xlDescending,
                    Priority = 1,
                    SortOn = XlSortOn.xlSortOnValues,
                });
            return new SortDefinition
            {
                Header = XlYesNoGuess.xlYes,
                MatchCase = false,
                Orientation = XlSortOrientation.xlSortColumns,
                SortFields = sortFields.ToArray(),
                SortMethod = XlSortMethod.xlPinYin                
            };
        }

        static void SetHeaderDataAndMerge(Range rng, object[,] data, TableStyle ts)
        {
            // The stripe styles start as the table's first and second row stripes. If the style's
            // parent is not a list object, or row stripes are off, both fall back to the
            // whole-table element, so headings do not alternate in look.
            var baseCellStyle = ts.TableStyleElements[XlTableStyleElementType.xlWholeTable];
            var firstRowStripExists = ts.TableStyleElements[XlTableStyleElementType.xlFirstRowStripe];
            var secondRowStripExists = ts.TableStyleElements[XlTableStyleElementType.xlSecondRowStripe];

            var listObj = (ts.ParentObject as ListObject);
            if (listObj == null || !listObj.ShowTableStyleRowStripes)
                firstRowStripExists = secondRowStripExists = baseCellStyle;

            // The width comes from the second dimension of data, and all values are written in one
            // assignment before any merging.
            var cols = data.GetUpperBound(1) + 1;
            rng = rng.Resize(1, cols);
            rng.Value = data; 
            string s = null;
            var loc = rng.Resize(1, 1);
            var firstStyle = false;
            // The loop widens loc over each run of empty cells after a group name. When a new name
            // appears, a run wider than one column is merged, centred, styled and made bold.
            // Example {A, null, B}: column 0 sets loc to A1, column 1 widens it to A1:B1, and
            // column 2 merges A1:B1 and restarts at C1.
            for (int i = 0; i < cols; i++)
            {
                // While the leading columns are empty, s stays null, so loc moves to the current
                // column until a name is found.
                if (s == null)
                {
                    s = data[0, i] as string;
                    loc = rng.Resize(1, 1).Offset(0, i);
                    continue;
                }

                if (string.IsNullOrEmpty(data[0, i] as string))
                {
                    loc = loc.Resize(loc.Rows.Count, loc.Columns.Count + 1);
                    continue;
                }

                // Single-column groups are left unmerged and unstyled and do not switch the stripe
                // alternation.
                if (loc.Columns.Count > 1)
                {
                    loc.Merge();
                    loc.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    loc.CopyStyleElement(firstStyle ? secondRowStripExists : firstRowStripExists);
                    loc.Borders.ThemeColor = baseCellStyle.Borders.ThemeColor;
                    loc.Font.Bold = true;
                    firstStyle = !firstStyle;
                }

                s = data[0, i] as string;
                // loc becomes the single cell at the column of the new group name.
                loc = rng.Resize(1, 1).Offset(0, i);
            }

            // No later name closes the last run, so it is merged here with the same formatting.
            if (loc.Columns.Count > 1)
            {
                loc.Merge();
                loc.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                loc.CopyStyleElement(firstStyle ? secondRowStripExists : firstRowStripExists);
                loc.Borders.ThemeColor = baseCellStyle.Borders.ThemeColor;
                loc.Font.Bold = true;
            }
        }

        /// <summary>
        /// Any header type other than English or EfirCode, null included, uses the Russian name.
        /// </summary>
        static string GetColName(RatingActionField field, HeaderTypes? header) => header switch
        {
            HeaderTypes.English => field.NameEng,
            HeaderTypes.EfirCode => field.Code,
            _ => field.NameRus
        };

        /// <summary>
        /// With no start date, the start is today's UTC date or the end date, whichever is earlier;
        /// a missing end date becomes today's UTC date. Example: with neither date set the range is
        /// today alone.
        /// </summary>
        private Efir.DataHub.Models.Requests.V2.Rating.RatingsHistoryRequest GetRequest(RatingActionsSettings settings) => 
            _ratingComProvider.CreateRatingsHistoryRequest(
                settings.RatingObjType,
                settings.DateFromValueAddress.Value ?? Min(DateTime.UtcNow.Date, settings.DateToValueAddress.Value ?? DateTime.UtcNow.Date),
                settings.DateToValueAddress.Value ?? DateTime.UtcNow.Date,
                settings.IncludingGovOrg,
                settings.Ratings?.Codes.GetIds(),
                settings.InstrumentsSettings?.Codes,
                settings.RolesValueAddress.Value, 
                settings.CompaniesSettings?.Codes,
                RatingsHistorySortOrder.DT_Desc
            );

        private async Task<IEnumerable<Efir.DataHub.Models.Models.Rating.RatingsHistoryFields>> GetExistingIfNeedAsync(RatingActionsSettings settings, IEnumerable<Efir.DataHub.Models.Models.Rating.RatingsHistoryFields> existing)
        {
            // When ShowLastKnownRatings is off no extra rows are fetched. Otherwise the fetched
            // rows go to the provider with the same instrument, company, rating and start-date
            // filters.
            if (!settings.ShowLastKnownRatings.Value)
                return Enumerable.Empty<Efir.DataHub.Models.Models.Rating.RatingsHistoryFields>();
            return await _ratingComProvider.GetLastRatingActions(
                settings.InstrumentsSettings?.Codes, 
                settings.CompaniesSettings?.Codes, 
                settings.Ratings?.Codes.GetIds(),
                settings.DateFromValueAddress.Value,
                existing);
        }

        /// <summary>
        /// Instrument keeps rows that have a fintoolid and Issuer keeps rows without one;
        /// ForeignIssuers and All keep every row.
        /// </summary>
        private static bool FilterByObjType(RatingsHistoryFieldsEx v, RatingObjType type) => 
            v.fintoolid != null && type == RatingObjType.Instrument ||
            v.fintoolid == null && type == RatingObjType.Issuer ||
            type == RatingObjType.ForeignIssuers ||
            type == RatingObjType.All;
        
        /// <summary>
        /// On equal dates this returns the second argument, which holds the same value.
        /// </summary>
        static DateTime Min(DateTime date1, DateTime date2) => date1 < date2 ? date1 : date2;
    }
}
