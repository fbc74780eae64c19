/*
 * Keeps a per-workbook cache of user-defined instruments, read from the sheet range that the
 * workbook's EfirCustomShares name points to, and lets worksheet functions look an instrument up
 * by ISIN. LoadCustomInstruments creates or refreshes the cache entry, keyed by the upper-cased
 * workbook name, and runs the load on the calling thread. GetCustomInstrument blocks for up to one
 * minute on the entry's IsInitialized event before it reads, so a lookup made during a load waits
 * for that load to finish. The name may point into another workbook file, which is then opened,
 * read and closed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Common;
using ExcelDna.Integration;
using RennoTra.Log;
using RennoTra.Models;
using NetOffice.ExcelApi;

namespace RennoTra.Providers
{
    internal static class CustomInstrumentsProvider
    {
        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();
        private static readonly IAppSettings _settings = Container.Resolve<IAppSettings>();
        private const string CustomSharesDefinedName = "EfirCustomShares";
        /// <summary>
        /// Keyed by the upper-cased workbook name. The string overload of GetCustomInstrument does
        /// not upper-case its argument, so callers must pass the name in that form.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CustomInstrumentsCollection> Sources = new ConcurrentDictionary<string, CustomInstrumentsCollection>();

        /// <summary>
        /// Represents one load of one workbook's instruments. Data is filled only inside LoadData,
        /// and IsInitialized is set once loading ends, whatever the outcome.
        /// </summary>
        private class CustomInstrumentsCollection
        {
            public ManualResetEvent IsInitialized { get; }

            public DateTime InitializedAt { get; private set; }

            public Dictionary<string, CustomInstrument> Data { get; }

            public CustomInstrumentsCollection()
            {
                IsInitialized = new ManualResetEvent(false);
                InitializedAt = DateTime.MinValue;
                Data = new Dictionary<string, CustomInstrument>();
            }

            public void LoadData(Workbook workbook)
            {
                // Инициализация из другого потока
                if (IsInitialized.WaitOne(0))
                    return;

                var sw = Stopwatch.StartNew();
                Application application = workbook.Application;

                // Пользовательские инструменты можно задать в книге
                Name definedName;

                try
                {
                    // Looking up an undefined name throws, and that is treated as "no custom
                    // instruments". The entry is still marked initialized, so waiting lookups are
                    // released and find nothing.
                    definedName = workbook.Names[CustomSharesDefinedName, null, null];
                }
                catch (Exception)
                {
                    Logger.Debug($"Имя {CustomSharesDefinedName} не задано в книге.");
                    InitializedAt = DateTime.Now;
                    IsInitialized.Set();
                    return;
                }

                // Every exit from this block goes through the finally below, including the early
                // return for a malformed name and any exception. As a result IsInitialized is
                // always set and InitializedAt is always stamped.
                try
                {
                    if (definedName != null)
                    {
                        string refersTo = definedName.RefersToLocal as string;
                        Logger.Trace($"{CustomSharesDefinedName} refers to {refersTo}");
                        Address address = definedName.SplitName();
                        if (address == null)
                        {
                            Logger.Error($"Имя {CustomSharesDefinedName} имеет неправильный формат: {definedName.Value}");
                            return;
                        }

                        bool needOpenRemote = false;
                        Range range = null;
                        try
                        {
                            // RefersToRange throws when the name points into a workbook that is
                            // not open, and that is taken as the signal to open the file named in
                            // the parsed address.
                            range = definedName.RefersToRange;
                        }
                        catch (Exception)
                        {
                            needOpenRemote = true;
                        }

                        // If the name could not be resolved and the file does not exist, nothing
                        // is loaded, but the empty collection is still marked initialized.
                        if (needOpenRemote && File.Exists(address.File))
                        {
                            using (var su = new ScreenUpdateDisabler(() => workbook.Application))
                            {
                                Workbook customSharesWorkbook = null;
                                try
                                {
                                    Logger.Trace($"Opening workbook: {address.File}");
                                    // Once the file is open, the same defined name resolves, so
                                    // RefersToRange is read again rather than a range being built
                                    // from the address.
                                    customSharesWorkbook = application.Workbooks.Open(address.File);
                                    Range remoteSharesRange = definedName.RefersToRange;
                                    if (remoteSharesRange != null)
                                        LoadDataFromRange(remoteSharesRange);
                                }
                                catch (Exception e)
                                {
                                    Logger.Warn($"Не удалось открыть файл с пользовательскими инструментами: {e.Message} \nПроверьте параметры Имени 'EfirCustomShares' в диспетчере имён.");
                                    return;
                                }
                                finally
                                {
                                    // The opened workbook is closed without saving even when
                                    // reading it failed. The inner catch's return still runs this
                                    // finally and the outer one.
                                    if (customSharesWorkbook != null)
                                    {
                                        Logger.Trace($"Closing workbook: {customSharesWorkbook.Name}");
                                        customSharesWorkbook.Close(false);
                                    }
                                }
                            }
                        }
                        else if (range != null)
                        {
                            LoadDataFromRange(range);
                        }
                    }

                    sw.Stop();
                    Logger.Debug($"Загружено {Data.Count} пользовательских инструментов: {sw.ElapsedMilliseconds} мс.");
                }
                catch (Exception e)
                {
                    Logger.ErrorException($"Не удалось загрузить пользовательские инструменты", e);
                }
                finally
                {
                    InitializedAt = DateTime.Now;
                    IsInitialized.Set();
                }
            }

            /// <summary>
            /// Maps the text labels a user may type in the RiskGroup column, after trimming and
            /// upper-casing, to the numeric groups stored on CustomInstrument. Numeric cells bypass
            /// this table.
            /// </summary>
            private static readonly Dictionary<string, int> _allRiskGroups = new Dictionary<string, int>
            {
                {"БЕЗ РИСКА", 1},
                {"НИЗКИЙ РИСК (<6 МЕС)", 2},
                {"НИЗКИЙ РИСК (6-24 МЕС)", 3},
                {"НИЗКИЙ РИСК (>24 МЕС)", 4},
                {"СРЕДНИЙ РИСК", 5},
                {"ВЫСОКИЙ РИСК", 6},
                {"НИЗКИЙ (СЕКЬЮРИТИЗАЦИЯ)", 10},
                {"НИЖЕ СРЕДНЕГО (СЕКЬЮРИТИЗАЦИЯ)", 11},
                {"СРЕДНИЙ (СЕКЬЮРИТИЗАЦИЯ)", 12},
                {"ВЫШЕ СРЕДНЕГО (СЕКЬЮРИТИЗАЦИЯ)", 13},
                {"ВЫСОКИЙ (СЕКЬЮРИТИЗАЦИЯ)", 14}
            };

            /// <summary>
            /// Reads a table whose first row holds the headers and whose data starts in row 2.
            /// Headers are matched by trimmed, case-insensitive name in any column order; seven are
            /// required and COUPONYIELD is optional. Rows are read until the first one whose ISIN
            /// IsNone reports.
            /// </summary>
            private void LoadDataFromRange(Range range)
            {
                int columnsCount = range.Columns.Count;
                int rowsCount = range.Rows.Count;

                if (columnsCount < 7)
                {
                    Logger.Error($"Источник пользовательских инструментов содержит меньше 7 столбцов");
                    return;
                }

                if (rowsCount < 2)
                {
                    Logger.Debug($"Источник пользовательских инструментов не содержит строк с данными");
                    return;
                }

                int isinColumn = -1;
                int fintoolTypeColumn = -1;
                int shortNameColumn = -1;
                int issuerColumn = -1;
                int nominalCurrencyColumn = -1;
                int timingGroupColumn = -1;
                int riskGroupColumn = -1;
                int couponYieldColumn = -1;

                // range[row, column] is 1-based relative to the range's top-left cell. If a header
                // appears in several columns, the last one wins.
                for (int curColumn = 1; curColumn <= columnsCount; curColumn++)
                {
                    string columnName = range[1, curColumn].Value as string;
                    if (!string.IsNullOrEmpty(columnName))
                    {
                        switch (columnName.Trim().ToUpper())
                        {
                            case "ISIN":
                                isinColumn = curColumn;
                                break;
                            case "FINTOOLTYPE":
                                fintoolTypeColumn = curColumn;
                                break;
                            case "SHORTNAME":
                                shortNameColumn = curColumn;
                                break;
                            case "ISSUER":
                                issuerColumn = curColumn;
                                break;
                            case "NOMINALCURRENCY":
                                nominalCurrencyColumn = curColumn;
                                break;
                            case "TIMINGGROUP":
                                timingGroupColumn = curColumn;
                                break;
                            case "RISKGROUP":
                                riskGroupColumn = curColumn;
                                break;
                            case "COUPONYIELD":
                                couponYieldColumn = curColumn;
                                break;
                        }
                    }
                }

                if (isinColumn == -1 || fintoolTypeColumn == -1 || shortNameColumn == -1 || issuerColumn == -1 || nominalCurrencyColumn == -1 || timingGroupColumn == -1 || riskGroupColumn == -1)
                {
                    Logger.Error($"Источник пользовательских инструментов не содержит требуемые колонки.");
                    return;
                }

                for (int curRow = 2; curRow <= rowsCount; curRow++)
                {
                    string isin = range[curRow, isinColumn].Value as string;
                    if (isin.IsNone())
                        break;

                    // Tries an integer first, so a numeric cell such as 3 gives 3 directly.
                    // Otherwise text such as " средний риск " is trimmed, upper-cased and looked
                    // up, giving 5. Anything else is logged and stored as null.
                    int? GetRiskGroup(object val)
                    {
                        int rgInt;
                        if (BaseParamsParser.TryParse(val, out rgInt))
                        {
                            return rgInt;
                        }
                        string rg;
                        if (BaseParamsParser.TryParse(val, out rg) && _allRiskGroups.TryGetValue(rg.Trim().ToUpper(), out rgInt))
                        {
                            return rgInt;
                        }

                        Logger.Error($"В пользовательском инструменте {isin} задана неизвестная группа риска: {rg}");
                        return null;
                    }

                    string fintoolType = range[curRow, fintoolTypeColumn].Value as string;
                    // An unsupported type is only logged: the row is still stored, and most of its
                    // Efir queries then return "#ERROR".
                    if (!FintoolType.IsValid(fintoolType))
                    {
                        Logger.Error($"Пользовательский инструмент {isin} имеет неподдерживаемый тип: {fintoolType}");
                    }

                    string shortName = range[curRow, shortNameColumn].Value as string;
                    string issuer = range[curRow, issuerColumn].Value as string;
                    string nominalCurrency = range[curRow, nominalCurrencyColumn].Value as string;
                    // A missing nominal currency is likewise only logged and does not skip the
                    // row.
                    if (nominalCurrency.IsNone())
                    {
                        Logger.Error($"В пользовательском инструменте {isin} не задана валюта номинала");
                    }

                    DateTime? timingGroup = BaseParamsParser.Parse(range[curRow, timingGroupColumn].Value, (DateTime?)null);
                    int? riskGroup = GetRiskGroup(range[curRow, riskGroupColumn].Value);
                    decimal? couponYield = couponYieldColumn == -1 ? (decimal?)null : BaseParamsParser.Parse(range[curRow, couponYieldColumn].Value, (decimal?)null); ;

                    var custInstrument = new CustomInstrument(_settings?.ActualDaysInMonth ?? true, fintoolType, shortName, issuer, nominalCurrency, timingGroup, riskGroup, couponYield);

                    // Add throws on a duplicate ISIN. LoadData's catch then ends the load, keeping
                    // the rows already added and dropping the rest. ISIN keys are compared
                    // case-sensitively.
                    Data.Add(isin, custInstrument);
                }
            }
        }

        /// <summary>
        /// Runs with automatic calculation disabled throughout. The first caller for a workbook
        /// adds a new entry and loads it. If another thread wins the TryAdd race, that thread's
        /// entry is used instead and goes on to the age check.
        /// </summary>
        public static void LoadCustomInstruments(Workbook workbook)
        {
            if (workbook == null)
                return;

            using (new DisableAutoCalc(() => workbook.Application))
            {
                CustomInstrumentsCollection collection;

                string workbookName = workbook.Name.ToUpper();
                if (!Sources.TryGetValue(workbookName, out collection))
                {
                    collection = new CustomInstrumentsCollection();
                    if (!Sources.TryAdd(workbookName, collection))
                    {
                        Sources.TryGetValue(workbookName, out collection);
                    }
                    else
                    {
                        collection.LoadData(workbook);
                        return;
                    }
                }

                if (collection == null)
                    return;

                // Инвалидируем кэш данных каждую минуту
                if (collection.InitializedAt.AddMinutes(1) < DateTime.Now)
                {
                    collection = new CustomInstrumentsCollection();
                    Sources.AddOrUpdate(workbookName, collection, (key, oldValue) => collection);
                    collection.LoadData(workbook);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no entry for the name, when IsNone reports the ISIN blank,
        /// when the load has not finished within one minute, or when the ISIN is not in the table.
        /// </summary>
        public static CustomInstrument GetCustomInstrument(string isin, string workbookName)
        {
            CustomInstrumentsCollection collection;
            if (!Sources.TryGetValue(workbookName, out collection) || isin.IsNone())
                return null;

            if (collection == null)
                return null;

            if (!collection.IsInitialized.WaitOne(TimeSpan.FromMinutes(1)))
                return null;

            CustomInstrument custInstrument;
            if (collection.Data.TryGetValue(isin, out custInstrument))
                return custInstrument;

            return null;
        }

        /// <summary>
        /// Derives the workbook name from the calling cell. xlSheetNm gives text like
        /// "[Book1.xlsx]Sheet1", and the part between the brackets, here "Book1.xlsx" from index 1
        /// with length 10, is upper-cased to match the cache key. Without brackets, indexStart is 0
        /// and indexEnd is -1, so the name stays empty and the lookup returns null.
        /// </summary>
        public static CustomInstrument GetCustomInstrument(string isin, ExcelReference caller)
        {
            if (isin.IsNone())
                return null;

            var workbookName = string.Empty;
            try
            {
                var workbookData = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
                var indexStart = workbookData.IndexOf("[", StringComparison.Ordinal) + 1;
                var indexEnd = workbookData.IndexOf("]", StringComparison.Ordinal);
                if (indexStart >= 0 && indexEnd > indexStart)
                {
                    workbookName = workbookData.Substring(indexStart, indexEnd - indexStart).ToUpper();
                }
            }
            catch (Exception e)
            {
                // Any failure of the xlSheetNm call is logged and yields null.
                Logger.ErrorException("GetCustomInstrument: called from non-macro function", e);
                return null;
            }

            return GetCustomInstrument(isin, workbookName);
        }
    }
}
