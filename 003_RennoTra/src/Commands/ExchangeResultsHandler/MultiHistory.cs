/*
 * Loads history for several instruments from the archive provider and writes it onto a worksheet,
 * either as one row per instrument and time or as a wide table with one row per time.
 * GetUpdateOptionsAsync fetches the data for the requested fields and date range. RunCommand,
 * which CustomUpdate also reaches, takes that data, clears the sheet and picks Run or RunParallel
 * by the IsParallel setting. Both layouts build a runtime type derived from BaseParallelModel
 * whose properties match the columns, fill one instance per row and write the values from the
 * anchor cell with captions and number formats. Optional merging then joins repeated instrument,
 * time or header cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Common;
using Common.RowExtensions;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Archive;
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    /// <summary>
    /// Implements ICustomUpdateCommand so a bound table can be redrawn through CustomUpdate with
    /// its stored settings.
    /// </summary>
    internal class MultiHistory : BaseNonmodalCommand<IMultiHistorySettingsFormEx, MultiHistorySettings, LoadMarketDataFields>, ICustomUpdateCommand
    {
        /// <summary>
        /// Source of the history requested in GetUpdateOptionsAsync.
        /// </summary>
        private readonly IArchiveComProvider _archiveComProvider;
        /// <summary>
        /// Supplies the Multihistory field definitions; without them neither fetching nor drawing
        /// goes ahead, and GetCaption reads header names from them.
        /// </summary>
        private readonly IFieldsProvider _fieldsProvider;
        /// <summary>
        /// Looked up with the requested codes before the table is drawn.
        /// </summary>
        private readonly IFinToolCache _finToolCache;
        private const string FIELD_ID = "ID";
        private const string FIELD_TIME = "TIME";
        private const string FIELD_FINTOOLID = "FINTOOLID";
        /// <summary>
        /// Joins instrument id and field name in the property names generated by RunParallel, which
        /// splits them again to find each cell's value.
        /// </summary>
        private const string NAME_SEPARATOR = "__";

        public MultiHistory(IArchiveComProvider archiveComProvider, IFieldsProvider fieldsProvider, IFinToolCache finToolCache)
        {
            _archiveComProvider = archiveComProvider;
            _fieldsProvider = fieldsProvider;
            _finToolCache = finToolCache;
        }

        /// <summary>
        /// Defaults cover yesterday through today at the "1DO" step, in the side-by-side layout
        /// grouped by instrument, with time ascending, and the last price as the field.
        /// </summary>
        protected override MultiHistorySettings GetDefaultSettings(Worksheet worksheet)
        {
            return new MultiHistorySettings
            {
                Step = "1DO",
                GroupingType = GroupingType.VerticalParallel,
                IsParallel = true,
                SortTime = "A",
                SelectedFields = new[] { "LAST" },
                DateFromValueAddress = new ValueAddress<DateTime?>
                {
                    Value = DateTime.Today.ToUnspecified().AddDays(-1)
                },
                DateToValueAddress = new ValueAddress<DateTime?>
                {
                    Value = DateTime.Today.ToUnspecified()
                }
            };
        }

        /// <summary>
        /// Redraws synchronously, using the settings stored for the binding and the data already in
        /// the options.
        /// </summary>
        public void CustomUpdate(ListObjectBinding binding, ListObjectUpdateOptions options)
        {
            RunCommand(binding.Worksheet, GetSettings(binding, null), options);
        }

        /// <summary>
        /// Returns null when the field definitions or the response are missing, which leaves
        /// nothing to draw.
        /// </summary>
        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MultiHistorySettings settings)
        {
            var fieldsDef = _fieldsProvider.GetSnapshotFieldsInGroup(Groups.Multihistory);

            if (fieldsDef == null)
                return null;

            // ID, TIME and FINTOOLID are always requested; Union drops a selected name that
            // exactly repeats one of them, and a null selection leaves just these three.
            var fields = new[] { FIELD_ID, FIELD_TIME, FIELD_FINTOOLID }.Union(settings.SelectedFields ?? new string[0]).ToArray();
            var fromTime = settings.DateFromValueAddress.Value ?? DateTime.Today.ToUnspecified();
            var toTime = settings.DateToValueAddress.Value ?? DateTime.Today.ToUnspecified();

            // An end at midnight moves to the next midnight so the whole end day is included: day
            // D 00:00 becomes day D+1 00:00, while day D 15:30 stays as it is.
            if (toTime.TimeOfDay == TimeSpan.Zero)
                toTime = toTime.AddDays(1);
            
            // Ascending order is requested only when SortTime is "A"; excluding null prices in all
            // instruments maps to the NotNull price filter.
            var resp = await _archiveComProvider.GetMultiHistoryAsync(settings.Codes, settings.Step, settings.GroupingType, settings.SortTime == "A", settings.ExcludeNullPricesInAllInstruments ? FilterByPrice.NotNull : FilterByPrice.None, settings.FilterByTime, fromTime, toTime, settings.ExtendLastPrice, fields);

            return resp == null ? null : new ListObjectUpdateOptions(resp) { Fields = fields };
        }

        public void RunCommand(Worksheet worksheet, MultiHistorySettings settings, ListObjectUpdateOptions updateOptions)
        {
            // Stops without drawing when the field definitions are unavailable.
            var fieldsDef = _fieldsProvider.GetSnapshotFieldsInGroup(Groups.Multihistory);

            if (fieldsDef == null)
                return;

            // Output starts at the stored first cell, or at A1 when none is set.
            var firstCellAddress = Address.FromString(updateOptions.FirstCellAddress.Is() ? updateOptions.FirstCellAddress : "A1");
            // Items of any other type in the data are ignored.
            var resp = updateOptions.Data.OfType<MultiHistoryGroupEx>();


            worksheet.Application.StatusBar = "";

            var props = typeof(MultiHistoryFields).GetProperties();

            // Selected names are matched to MultiHistoryFields properties, and id and time are
            // dropped because every layout adds those columns itself. With no selection, every
            // MultiHistoryFields property becomes a column.
            var selectedProps = settings.SelectedFields.HasAny()
                ? settings.SelectedFields.Where(f => !f.EqualsInvariant("id") && !f.EqualsInvariant("time")).Select(PropFinder).GetPropertiesDict()
                : typeof (MultiHistoryFields).GetPropertiesDict();

            // Every history time of every instrument, sorted ascending. The sequence is lazy and
            // the horizontal merge enumerates it again; timesHashSet keeps each time once and sets
            // the rows of both layouts.
            var times = resp.NoNulls(r => r.History).SelectMany(r => r.History.Select(h => h.time.Value)).OrderBy(r => r);

            var timesHashSet = times.ToHashSet();

            // Maps each distinct instrument id to a position; RunParallel uses only its count.
            var instrumentsOrder = resp.Select((r, i) => (r.Id, i)).ToDistinctDictionary(key => key.Id, value => value.i);

            // The whole used range is cleared before writing, so anything else on the sheet is
            // removed too.
            worksheet.UsedRange.Clear();

            _finToolCache.FindItems(settings.Codes);

            if (settings.IsParallel)
                RunParallel();
            else
                Run();

            return;

            // Finds a MultiHistoryFields property by name and yields null when none matches.
            PropertyInfo PropFinder(string f) => props.FirstOrDefault(p => p.Name.EqualsInvariant(f));
            
            // Long layout: one row per instrument and time, with ID and TIME columns followed by
            // the selected fields.
            void Run()
            {
                // The runtime type adds one property per selected field to the Time and Id of
                // BaseParallelModel; modelProps leaves those two out, so only field values are
                // copied in the loop.
                var modelType = TypeFactory.CreateType<BaseParallelModel>(selectedProps.Values.Select(r => (r.Name, r.PropertyType)));
                var modelProps = GetValueProperties(modelType);

                var data = resp.Where(r => r.History.HasAny()).SelectMany(r =>
                    SortByTime(r.History.Select(h =>
                    {
                        var item = (BaseParallelModel) Activator.CreateInstance(modelType);
                        item.Time = h.time.Value;
                        // Rows carry the requested code rather than the returned Id, so ordering
                        // and merging match them by RequestedCode.
                        item.Id = r.RequestedCode;
                        foreach (var prop in modelProps)
                        {
                            prop.SetValue(item, h.GetPropertyValue(prop.Name, selectedProps));
                        }

                        return item;
                    }))).ToList();
                


                // Instruments with no history get an empty row for every known time, so every
                // instrument takes the same number of rows. The vertical merge below counts these
                // rows too.
                foreach (var t in timesHashSet)
                {
                    foreach (var _ in resp.Where(r => r.History.HasNothing()))
                    {
                        var item = (BaseParallelModel) Activator.CreateInstance(modelType);
                        item.Id = _.RequestedCode;
                        item.Time = t;
                        data.Add(item);
                    }
                }

                // Rows are sorted by their instrument's position in the response. Vertical
                // grouping then sorts by time inside each instrument; horizontal grouping re-sorts
                // everything by time, and because LINQ's OrderBy is stable, equal times keep the
                // instrument order.
                data = OrderData(data).ToList();

                // Vertical grouping puts ID first so its cells can be merged down the anchor
                // column; other groupings put TIME first.
                var publicFields = settings.GroupingType == GroupingType.VerticalParallel ? new[] { FIELD_ID, FIELD_TIME } : new[] { FIELD_TIME, FIELD_ID };
                var fields = publicFields.Union(selectedProps.Select(p => p.Value.Name));
                var captions = publicFields.Concat(selectedProps.Select(prop => GetCaption(prop.Value))).ToArray();

                var format = GetTitleFormat(settings.Step);

                // For horizontal grouping the step format goes to the first column, otherwise to
                // the second. last_time shows seconds, and every other field uses the format of
                // its property type.
                var formats = (settings.GroupingType == GroupingType.HorizontalParallel ? new[] { format, null } : new[] { null, format }).Concat(selectedProps.Values.Select(v => !v.Name.EqualsInvariant("last_time") ? v.PropertyType.GetExcelFormat() : ExcelNumberFormat.DateTimeWithSeconds)).ToArray();

                worksheet.Range(firstCellAddress.Range).ResizeAndSet(data.GetValuesArray(fields, captions), formats);

                using (new AlertsDisabler(() => worksheet.Application))
                {
                    // Returning here still disposes the AlertsDisabler.
                    if (!settings.MergeCells) return;
                    if (settings.GroupingType == GroupingType.VerticalParallel)
                    {
                        // One block per response group in response order, sized by its row count;
                        // this follows the row order because OrderData sorts by the same response
                        // position.
                        var merges = resp.Select(r => new MergeCellsRequest { Value = r.Id, MergeSize = data.Count(d => d.Id == r.RequestedCode) });

                        MergeCells(merges);
                    }
                    else
                    {
                        // Without any time there are no rows to merge.
                        if (timesHashSet.Count == 0) return;

                        // One block per distinct time, sized by its row count, then put in the
                        // same time direction as the rows.
                        var merges = times.GroupBy(time => time, (time, r) => new MergeCellsRequest { Value = time, MergeSize = data.Count(d => d.Time == time) });

                        var mergeSorted = settings.SortTime == "A" ? merges.OrderBy(t => t.Value) : merges.OrderByDescending(t => t.Value);

                        MergeCells(mergeSorted);
                    }
                }
            }

            // Merges runs of cells in the anchor column, one request after another, each run
            // starting where the previous one ended; a size of 1 advances without merging. With
            // anchor A1 and sizes 3, 1, 2, the cells A2:A4 and A6:A7 are merged.
            void MergeCells(IEnumerable<MergeCellsRequest> merges)
            {
                // The anchor row holds the headers, so merging starts one row below it in the anchor column.
                var position = firstCellAddress.BeginRowNumber + 1;
                merges.ForEach(v =>
                {
                    if (v.MergeSize > 1)
                    {
                        var range = $"{firstCellAddress.BeginColName}{position}:{firstCellAddress.BeginColName}{position + v.MergeSize - 1}";
                        worksheet.Range(range).Merge();
                    }

                    position += v.MergeSize;
                });
            }
#region ParallelImplementation
            // The position of each requested code comes from the response order; a code missing
            // from the map gets 0, the same as the first instrument.
            IEnumerable<BaseParallelModel> OrderData(IEnumerable<BaseParallelModel> dataToSort)
            {
                var requestedOrder = resp.Select((r, i) => (r.RequestedCode, i)).ToDistinctDictionary(key => key.RequestedCode, value => value.i);
                var ordered = dataToSort.OrderBy(r => requestedOrder.GetValueOrDefault(r.Id));
                if (settings.GroupingType == GroupingType.HorizontalParallel)
                {
                    return settings.SortTime == "A" ? ordered.OrderBy(v => v.Time) : ordered.OrderByDescending(v => v.Time);
                }

                return settings.SortTime == "A" ? ordered.ThenBy(v => v.Time) : ordered.ThenByDescending(v => v.Time);
            }

            // Orders rows by time, ascending only when SortTime is "A".
            IEnumerable<BaseParallelModel> SortByTime(IEnumerable<BaseParallelModel> rows)
            {
                return settings.SortTime == "A" ? rows.OrderBy(v => v.Time) : rows.OrderByDescending(v => v.Time);
            }

            // Wide layout: one row per distinct time and one column per instrument and field pair,
            // under two header rows.
            void RunParallel()
            {
                // Vertical grouping orders the columns instrument by instrument (id__field); other
                // groupings go field by field (field__id).
                var propsSource = GetPropertiesSources().ToArray();

                var modelType = TypeFactory.CreateType<BaseParallelModel>(propsSource.Select(r => (r.Field, r.Type)));
                var modelProps = GetValueProperties(modelType);

                // Finds a history entry by id and time; when an id has two entries at the same
                // time, TryAdd keeps the first.
                var historyDict = new Dictionary<string, MultiHistoryFields>();

                foreach (var r in resp)
                {
                    if(r.History.HasAny())
                        foreach(var h in r.History)
                        {
                            historyDict.TryAdd($"{r.Id}_{h.time.Value}", h);
                        }
                }

                // One row per distinct time, in the selected time order; only the time is set at
                // this stage.
                var data = SortByTime(timesHashSet.Select(t =>
                {
                    var item = (BaseParallelModel)Activator.CreateInstance(modelType);
                    item.Time = t;
                    return item;
                })).ToList();


                // Each generated property name is split back into id and field in the order the
                // grouping set; a cell with no matching entry keeps its default value.
                foreach (var row in data)
                {
                    foreach (var prop in modelProps)
                    {
                        var parts = prop.Name.Split(new string[] { NAME_SEPARATOR }, StringSplitOptions.None);

                        var id = settings.GroupingType == GroupingType.VerticalParallel ? parts[0] : parts[1];
                        var f = settings.GroupingType == GroupingType.VerticalParallel ? parts[1] : parts[0];

                        if (historyDict.TryGetValue($"{id}_{row.Time}", out var history))
                            prop.SetValue(row, history.GetPropertyValue(f, selectedProps));
                    }
                }

                // TIME leads the columns, followed by the generated properties in source order.
                var fields = new[] { FIELD_TIME }.Union(propsSource.Select(p => p.Field).Where(f => !f.EqualsInvariant(FIELD_TIME)));

                // The second header row holds field captions under vertical grouping and requested
                // codes otherwise. captionsForData makes the opposite choice for the top row, so
                // instruments sit above fields in vertical grouping and fields above instruments
                // in horizontal grouping.
                var captions = fields.Select(AttributeSelector(settings.GroupingType)).ToArray();

                var captionsForData = fields.Select(AttributeSelector(settings.GroupingType == GroupingType.VerticalParallel ? GroupingType.HorizontalParallel : GroupingType.VerticalParallel)).ToArray();

                var format = GetTitleFormat(settings.Step);

                var formats = new[] { format }.Concat(propsSource.Where(f => !f.Field.EqualsInvariant(FIELD_TIME)).Select(v => !v.SrcField.EqualsInvariant("last_time") ? v.Type.GetExcelFormat() : ExcelNumberFormat.DateTimeWithSeconds)).ToArray();

                // No rows are passed, so only the top header row is written at the anchor; the
                // captions and data start one row lower.
                worksheet.Range(firstCellAddress.Range).ResizeAndSet(data.Take(0).GetValuesArray(fields, captionsForData), null);

                var titleAddress = $"{firstCellAddress.BeginColName}{firstCellAddress.BeginRowNumber + 1}";

                worksheet.Range(titleAddress).ResizeAndSet(data.GetValuesArray(fields, captions), formats);

                using (new AlertsDisabler(() => worksheet.Application))
                {
                    // The two TIME header cells become one centred cell.
                    worksheet.Range(firstCellAddress.Range + ":" + titleAddress).Merge();

                    worksheet.Range(firstCellAddress.Range).HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    worksheet.Range(firstCellAddress.Range).VerticalAlignment = XlVAlign.xlVAlignCenter;

                    if (settings.MergeCells)
                    {
                        // Vertical grouping has one block of columns per instrument, so a block
                        // spans the field count; otherwise a block spans the number of distinct
                        // instruments.
                        var mergeSize = settings.GroupingType == GroupingType.VerticalParallel
                            ? selectedProps.Count
                            : instrumentsOrder.Count();

                        // A size of zero would never advance the loop below.
                        if (mergeSize == 0)
                            return;

                        var loopFrom = 1;
                        // The anchor's worksheet column number, reduced by one; loopFrom, starting
                        // at 1, is added to it to address the header columns.
                        var anchorColumn = worksheet.Range(firstCellAddress.Range).Column - 1;

                        // Starting after the TIME column, the top header row is merged in blocks of
                        // mergeSize. For example, 2 fields and 3 instruments in the vertical
                        // layout give 3 blocks of 2 columns.
                        while (loopFrom < captions.Length)
                        {
                            var range = GetColumnName(anchorColumn + loopFrom) + firstCellAddress.BeginRowNumber + ":" + GetColumnName(anchorColumn + loopFrom + mergeSize - 1) + firstCellAddress.BeginRowNumber;

                            worksheet.Range(range).Merge();
                            worksheet.Range(range).HorizontalAlignment = XlHAlign.xlHAlignCenter;

                            loopFrom = loopFrom + mergeSize;
                        }
                    }
                }

                // Builds a header lookup for one grouping. A column matches a source by its
                // generated or its original field name; TIME, an unmatched column or a missing
                // caption falls back to the column name in upper case.
                Func<string, string> AttributeSelector(GroupingType groupingType)
                {
                    return f =>
                    {
                        var source = propsSource.FirstOrDefault(p =>
                            p.SrcField.EqualsInvariant(f) || p.Field.EqualsInvariant(f));

                        // horizontal
                        if (groupingType != GroupingType.VerticalParallel)
                        {
                            return source?.Instrument ?? f.ToUpper();
                        }

                        return source?.Caption ?? f.ToUpper();
                    };
                }
            }

            IEnumerable<PropertiesSource> GetPropertiesSources()
            {
                if (settings.GroupingType != GroupingType.VerticalParallel)
                    return selectedProps.SelectMany(SourcesByProperty);

                return resp.SelectMany(SourcesByInstrument);
            }

            // Sources for one instrument, one per selected field, named id__field.
            IEnumerable<PropertiesSource> SourcesByInstrument(MultiHistoryGroupEx r)
            {
                return selectedProps.Select(p => new PropertiesSource(p.Value)
                {
                    Field = r.Id + NAME_SEPARATOR + p.Value.Name,
                    Instrument = r.RequestedCode,
                    Caption = GetCaption(p.Value)
                });
            }

            // Sources for one field, one per instrument, named field__id.
            IEnumerable<PropertiesSource> SourcesByProperty(KeyValuePair<string, PropertyInfo> p)
            {
                return resp.Select(r => new PropertiesSource(p.Value)
                {
                    Field = p.Value.Name + NAME_SEPARATOR + r.Id,
                    Instrument = r.RequestedCode,
                    Caption = GetCaption(p.Value)
                });
            }

            // Header text comes from the definition whose code matches the property name: English
            // or the code when HeaderType asks for it, the Russian name in any other case, and
            // null when no definition matches.
            string GetCaption(PropertyInfo prop)
            {
                var fd = fieldsDef.FirstOrDefault(field => field.Code.EqualsInvariant(prop.Name));

                if (fd == null)
                    return null;

                if (settings.HeaderType != null)
                {
                    switch (settings.HeaderType)
                    {
                        case HeaderTypes.English:
                            return fd.NameEng;
                        case HeaderTypes.Code:
                            return fd.Code;
                    }
                }

                return fd.NameRus;
            }
        }

#endregion

        /// <summary>
        /// Describes one generated column: its generated name, the MultiHistoryFields property it
        /// reads, its header text, its value type and the requested instrument code.
        /// </summary>
        private class PropertiesSource
        {
            public PropertiesSource(PropertyInfo prop)
            {
                Type = prop.PropertyType;
                SrcField = prop.Name;
            }
            public string Field { get; set; }
            public string SrcField { get; set; }
            public string Caption { get; set; }
            public Type Type { get; set; }
            public string Instrument { get; set; }
        }
#region Helpers
        /// <summary>
        /// Time and Id are filled separately, so only the remaining properties carry field values.
        /// </summary>
        internal static IEnumerable<PropertyInfo> GetValueProperties(Type modelType) => modelType.GetProperties().Where(p => p.Name != "Time" && p.Name != "Id");

        internal static string GetColumnName(int number)
        {
            return ExcelReferenceExtensions.DecimalToAny(number);
        }

        /// <summary>
        /// Picks the number format for the TIME column by step: date only for daily steps, seconds
        /// for tick and trade steps, and date with time for any other step.
        /// </summary>
        internal static string GetTitleFormat(string step)
        {
            if (step.EqualsInvariant("1DO") || step.EqualsInvariant("1D"))
                return ExcelNumberFormat.Date;

            if (step.EqualsInvariant("TICK") || step.EqualsInvariant("TRADE"))
                return ExcelNumberFormat.DateTimeWithSeconds;

            return ExcelNumberFormat.DateTime;
        }

#endregion

    }
}
