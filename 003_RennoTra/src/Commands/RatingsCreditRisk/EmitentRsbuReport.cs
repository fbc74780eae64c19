/*
 * Builds RSBU report tables for selected companies and passes them to a worksheet as
 * ListObjectUpdateOptions. When the command is built, it loads the list of custom RSBU reports
 * once and indexes it by report id and by fininst id. SetForm uses that snapshot for the settings
 * form's report list, joining it to the standard reports. GetUpdateOptionsAsync reloads the custom
 * reports and fetches their data together with standard report data. It merges and cleans the
 * rows, picks the column set by year and builds either a horizontal table (one row per report) or
 * a vertical one (one row per field, one column per report).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Caches;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using DataHubAdapter;
using NetOffice.ExcelApi;
using Efir.DataHub.Models.Models.Report;
using RennoTra.SystemEx;
using RennoTra.Common;

namespace RennoTra.Commands.RatingsCreditRisk
{
    /// <summary>
    /// Выводит отчеты РСБУ в разрезе компаний
    /// </summary>
    internal class EmitentRsbuReport : BaseNonmodalCommand<IRsbuReportSettingsForm, RsbuReportSettings, RSBUReportFields>
    {
        private readonly IFinReportComProvider _finReportComProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IEfirMapper _mapper;
        private readonly ICompaniesCache _companiesCache;

        /// <summary>
        /// Boundary year for the column sets: periods before it and periods from it on use
        /// different columns, so GetUpdateOptionsAsync refuses to mix them.
        /// </summary>
        public const int REPORT_UPDATE_YEAR = 2012;
        private IEnumerable<CustomReportListFields> customReportsList;
        private IDictionary<string, long> fininstIdByGuid;
        private IDictionary<long, List<CustomReportListFields>> customReportsByFininstId;

        public EmitentRsbuReport(IFinReportComProvider finReportComProvider,
            IUniversalFieldsProvider fieldsProvider, IEfirMapper mapper, ICompaniesCache companiesCache)
        {
            _finReportComProvider = finReportComProvider;
            _fieldsProvider = fieldsProvider;
            _mapper = mapper;
            _companiesCache = companiesCache;

            // Blocks the constructor on the async load. The list stays fixed for the command's
            // lifetime and only the form loader uses it; GetUpdateOptionsAsync loads the list
            // again.
            customReportsList = Task.Run(() => _finReportComProvider.GetCustomRsbuReportsListAsync()).Result;
            // Only custom reports with a fininstId are indexed; a duplicate report_id among them
            // makes ToDictionary throw.
            fininstIdByGuid = customReportsList.Where(r => r.fininstId.HasValue).ToDictionary(key => key.report_id, value => value.fininstId.Value);
            customReportsByFininstId = customReportsList.Where(r => r.fininstId.HasValue).GroupBy(r => r.fininstId.Value).ToDictionary(group => group.Key, group => group.ToList());
        }

        protected override void SetForm(IRsbuReportSettingsForm form, RsbuReportSettings settings, Worksheet worksheet)
        {
            form.ReportsListLoader = (ids) =>
            {
                // Requested ids become typed ids, and those whose Id is null are dropped before
                // any lookup.
                var codes = ids.Select(id => id.Id).ToTypedIds(null).Where(id => id.Id != null).ToArray();
                // Collects primary ids from the cache, plus the fininstId of each code that is a
                // custom report id. A custom report id therefore brings in every custom report of
                // its fininst.
                IEnumerable<long> codesId = _companiesCache.GetPrimaryIds(codes).Concat(codes
                    .Where(id => fininstIdByGuid.TryGetValue(id.Id, out _)).Select(id => fininstIdByGuid[id.Id]));

                var standartReports = Task.Run(() => _finReportComProvider.GetRsbuReportsListAsync(codes)).Result;

                // Ids with no custom reports add nothing, and an id that appears twice in codesId
                // lists its reports twice.
                var customReports = codesId.Select(id => customReportsByFininstId.TryGetValue(id, out var res) ? res : Enumerable.Empty<CustomReportListFields>())
                    .SelectMany(r => r);

                // Custom list entries are mapped to the standard list type so both kinds share one
                // list.
                return standartReports.Concat(customReports.MapTo<RsbuReportListFieldsEx>(_mapper)).ToList();
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RsbuReportSettings settings)
        {
            // Min and Max throw on an empty Quarters collection.
            var minYear = settings.Quarters.Min(v => v.Year);
            var maxYear = settings.Quarters.Max(v => v.Year);
            // Example: quarters in 2011 and 2013 give min 2011 < 2012 and max 2013 >= 2012, so it
            // throws. All quarters in 2011, or all from 2012 on, pass.
            if (minYear < REPORT_UPDATE_YEAR && maxYear >= REPORT_UPDATE_YEAR)
            {
                throw new Exception("Невозможен вывод отчетов за периоды одновременно до и после 2012 года");
            }
            // The custom list is split into reports matched through the requested codes in the DB
            // and reports matched by their own id; the third part is ignored.
            var (customReportsListFilteredDB, customReportsListFilteredByGuid, _) = (await _finReportComProvider.GetCustomRsbuReportsListAsync())
                .FilterCustomReportsListInDB(settings.Codes, _companiesCache);

            // One request per custom report, awaited together. DB matches are requested by
            // fininstid typed id and period, id matches by report_id and period.
            var customReportsByCode = await Task.WhenAll(
                customReportsListFilteredDB.Select(r => _finReportComProvider.GetCustomRsbuReportAsync(
                    null, new TypedId(r.fininstId, "fininstid"), r.period_date)));
            var customReportsByGuid = await Task.WhenAll(
                customReportsListFilteredByGuid.Select(r => _finReportComProvider.GetCustomRsbuReportAsync(
                    r.report_id, null, r.period_date)));

            var customReports = customReportsByCode.Concat(customReportsByGuid);

            // Standard reports are requested only for the codes the cache finds (the keys of
            // Item1).
            var data = await _finReportComProvider.GetRsbuReportsAsync(_companiesCache.FindItems(settings.Codes).Item1.Keys.ToArray(), settings.Quarters);
            
            //статусы ошибки не нужны - их не показываем в итоговой таблице
            data = data.Concat(customReports.MapTo<RsbuReportFieldsEx>(_mapper)).ForEach(r => r.RequestedCodeError = null).UpdateRequestedCodesDistinct(_companiesCache, settings.Codes).FilterDuplicatesNotFoundReports();
            if (data == null) return null;

            //используем самый старый из выводимых периодов, чтобы брать колонки для вывода
            //может быть только один из вариантов : либо данные за периоды до 2012 года, либо после (если столбцы имеют отличия, то придет пустой отчет)
            var colsetYear = minYear < REPORT_UPDATE_YEAR ? RsbuFieldsType.RsbuBefore2012 : RsbuFieldsType.RsbuAfter2012;
            // Keeps the columns of the chosen set plus those marked All. Example: minYear 2010
            // selects RsbuBefore2012.
            var columns = _fieldsProvider.GetCastedFields<RsbuColumns>()
                .Where(v => (v.YEAR_TYPE == colsetYear) || (v.YEAR_TYPE == RsbuFieldsType.All)).ToList();
            // Moves source_link to the end; OrderBy is stable, so the other selected columns keep
            // their order.
            var selectedColumns = columns.GetSelected(settings.SelectedFields)
                .OrderBy(v => v.Code == "source_link" ? 1 : 0).ToList();
            if (settings.TableLayout == TableLayout.Vertical)
                return await GenerateVerticalReport();
            return GenerateHorizontalReport();

            // Numeric column codes cannot be property names, so they get a prefix: "1100" becomes
            // "_1100".
            string GetPropName(string code) => "_" + code;

            ListObjectUpdateOptions GenerateHorizontalReport()
            {
                // Builds a runtime type derived from RsbuReportFieldsEx with one object property
                // per numeric column code in the current set.
                var modelType = TypeFactory.CreateType<RsbuReportFieldsEx>(columns
                    .Where(v => long.TryParse(v.Code, out _))
                    .Select(v => (GetPropName(v.Code), typeof(object))));
                // Leaves only the added properties by excluding names found on the base
                // RsbuReportFields, keyed by name for lookup.
                var modelProps = modelType.GetProperties()
                    .NotIn(typeof(Efir.DataHub.Models.Models.Emitent.RsbuReportFields).GetProperties(), (pm, pb) => pm.Name == pb.Name)
                    .ToDictionary(p => p.Name);

                // Rows are ordered by inn, then period start, then period end.
                var orderedData = data
                    .OrderBy(v => v.inn)
                    .ThenBy(v => v.period_begin)
                    .ThenBy(v => v.period_end)
                    .Select(v =>
                    {
                        // Copies the report's own fields into an instance of the runtime type
                        // before the numeric values are filled in.
                        var row = v.CopyTo(Activator.CreateInstance(modelType) as RsbuReportFieldsEx);
                        v.Rows.ForEach(r =>
                        {
                            // A row code with no matching property, for example one outside the
                            // current column set, is skipped.
                            if (!modelProps.TryGetValue(GetPropName(r.Code), out var prop)) { return; }
                            prop.SetValue(row, r.Value);
                        });
                        return row;
                    });
                // Field names match the properties: numeric codes take the prefixed name, others
                // stay as they are.
                var fields = selectedColumns.ConvertAll(c => long.TryParse(c.Code, out var _) ? GetPropName(c.Code) : c.Code);

                var tuple = selectedColumns.GetSelectedTuple(settings.HeaderType);
                return new ListObjectUpdateOptions(orderedData)
                {
                    Fields = fields,
                    Formats = tuple.Formats,
                    Tooltips = tuple.Tooltips,
                    TooltipsUsage = CommandsExt.GetTooltipsUsage(settings),
                    CaptionsUsage = settings.HeaderType != HeaderTypes.Fields ? DataUsage.Common : DataUsage.Ignore,
                    Captions = tuple.Captions
                };
                
            }

            // Transposed layout: each selected column becomes a row and each report becomes a
            // property (column) of a runtime type.
            async Task<ListObjectUpdateOptions> GenerateVerticalReport()
            {
                // The order of the requested codes decides the order of the report columns.
                var codesOrder = settings.Codes.FillTypesDistinct(_companiesCache).ToList();

                var reportsInfo = await _finReportComProvider.GetRsbuReportsListAsync(settings.Codes);
                var quarters = settings.Quarters.ToHashSetSafe();
                // Keeps reports for the selected quarters or with a MinValue period date, ordered
                // by code position and then by date. IndexOf gives -1 for a code not in the list,
                // which puts it first.
                var modelType = TypeFactory.CreateType<RsbuReportHorizontal>(reportsInfo
                    .Where(v => quarters.Contains(v.period_date) || (v.period_date == DateTime.MinValue))
                    .OrderBy(v => codesOrder.IndexOf(v.GetTypedId()))
                    .ThenBy(v => v.period_date)
                    .Select(v => (v.GetDataKey(), typeof(object))));

                // A duplicate data key makes ToDictionary throw.
                var dataDict = data.ToDictionary(v => v.GetDataKey());
                var dataProps = typeof(RsbuReportFieldsEx).GetPropertiesDict();

                //значения в виде ((имя кастомного отчета, код), значение)
                //нужны одновременно для прохода по всем строкам набора, так и только по набору кодов, т.к. по коду не всегда можно понять кастомный отчет он или нет
                var dataValuesDict = data.NoNulls(v => v.Rows)
                    .SelectMany(v => v.Rows.Select(r => (v.GetDataKey(), r)))
                    .ToDictionary(v => (v.Item1, v.r.Code), v => v.r.Value);

                // Every property except Field is a report column filled through GetValue.
                var props = modelType.GetProperties().Where(v => v.Name != "Field").ToList();
                var orderedData = selectedColumns.Select(v => 
                    {
                        var row = Activator.CreateInstance(modelType) as RsbuReportHorizontal;
                        // The label is the Russian name in Names mode. Otherwise it is the
                        // DbColumn if RsbuReportFieldsEx has such a property, else the prefixed
                        // name.
                        row.Field = (settings.HeaderType == HeaderTypes.Names ? v.NameRus : (dataProps.ContainsKey(v.DbColumn) ? v.DbColumn : GetPropName(v.DbColumn)));
                        foreach (var p in props)
                        {
                            p.SetValue(row, GetValue(v, p.Name));
                        }
                        return row;
                    })
                    .ToList();

                return new ListObjectUpdateOptions(orderedData)
                {
                    Fields = modelType.GetProperties().OrderBy(v => v.Name == "Field" ? 0 : 1).Select(v => v.Name),
                    //т.к. в captions сравниваются со значениями из кода, здесь берем реальные названия полей
                    Captions = new[] { settings.HeaderType == HeaderTypes.Names ? "Поле" : "Field" }.Concat(props.Select(v => v.Name)),
                    Formatting = (range) =>
                    {
                        // Gives the row of an identifier field text format, so Excel does not turn
                        // its values into numbers.
                        void NumberFormat(string colCode)
                        {
                            //строка формата задается строкой, т.е. это не колонка, а строка
                            var index = selectedColumns.IndexOf(v => v.Code == colCode);
                            // The field is not among the selected columns, so there is no row to
                            // format.
                            if (index == -1) return;
                            // index is 0-based in selectedColumns while range rows are 1-based,
                            // hence the + 1.
                            range.Rows[index + 1].NumberFormat = ExcelNumberFormat.Text;
                        }

                        NumberFormat("inn");
                        NumberFormat("ogrn");
                        NumberFormat("RequestedCode");
                        NumberFormat("period_name");
                    },
                };

                // propName is a report's data key. Fields that are properties of
                // RsbuReportFieldsEx are read from that report's object; the rest come from its
                // row values.
                object GetValue(BaseColumns col, string propName)
                {
                    //если поле пришло из БД - берём его, если поля нет - null
                    if (dataProps.ContainsKey(col.DbColumn))
                        return dataDict.TryGetValue(propName, out var row) ? row.GetPropertyValue(col.DbColumn, dataProps) : null; 
                    // Gives null when the report has no value for this code.
                    return dataValuesDict.GetValueOrDefault((propName, col.DbColumn));
                }
            }
        }
    }
}
