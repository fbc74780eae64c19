/*
 * Reads portfolio and derivative (PFI) sheets in Excel, queries risk-data services, and writes the
 * results back into cells. Market-risk load on capital is measured by zeroing one or several
 * position cells, recalculating the workbook, subtracting the new total from the original, and
 * then restoring each cell's formula or value. Derivative rows are resolved into base-asset and
 * currency positions on a portfolio sheet, with formulas linking the two sheets so that later runs
 * can update, clean up or delete the paired rows. Other entry points clone report blocks per
 * currency, fill a commodity list from a dictionary lookup, and run stress scenarios; every
 * service call is awaited synchronously through Task.Run(...).Result.
 */
using Common;
using Common.RowExtensions;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Models;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using BridaZo.Common.StressCalculator;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models.Derivatives;
using RennoTra.Providers;
using static Common.ExcelAppExtensions;
using MessageBox = RennoTra.UI.MessageBox;
using DialogResult = RennoTra.UI.DialogResult;
using ExcelScreenUpdateDisabler = Common.ScreenUpdateDisabler;

namespace RennoTra.ElrolorApiSupport
{
    /// <summary>
    /// Static helper class. Its dependencies come from Container once, when the type is
    /// initialized, and every method shares them; a resolve failure therefore surfaces on first use
    /// of any member.
    /// </summary>
    internal static class Support511
    {
        #region Вспомогательные процедуры и функции

        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();
        private static readonly IRiskApi _riskApi = Container.Resolve<IRiskApi>();
        private static readonly IOptionsCache _optionsCache = Container.Resolve<IOptionsCache>();
        /// <summary>
        /// The validator is taken on the first access to .Value from the options cache's id field
        /// named "secid". First throws if no such field exists, and the as cast yields null if the
        /// validator is not a BasePfiValidator.
        /// </summary>
        private static readonly Lazy<BasePfiValidator> _pfiValidator = new Lazy<BasePfiValidator>(() => _optionsCache.IdFields.First(v => v.Name == "secid").Validator as BasePfiValidator);
        private static readonly IDictionaryApi _dictionaryApi = Container.Resolve<IDictionaryApi>();
        private static readonly IInstrumentHasRiskProvider _instrumentHasRiskProvider = Container.Resolve<IInstrumentHasRiskProvider>();

        // Определение типа рыночного риска по коду ISIN
        // вход: 
        // ISIN - код ISIN ценной бумаги
        // calcDate - дата расчета
        // выход:
        // тип риска
        // ==================
        public static int GetGammaVegaRiskType(string isin, object calcDate, string edition = "511-П")
        {
            // calcDate goes through the Parse extension, with today's date (converted by
            // ToUnspecified) passed as the fallback value.
            var dt = calcDate.Parse(DateTime.Today.ToUnspecified());
            // The array order fixes the returned code: 1 for currency, 2 for percent, 3 for fond
            // and 4 for commodity. The result is 0 when no type reports risk.
            string[] agregate = { "currency", "percent", "fond", "commodity" };
            var result = 0;
            for (int i = 0; i < agregate.Length; i++)
            {
                var riskType = agregate[i];
                // A failed or erroring service call stops the scan at once. The result is still 0
                // at that point, because any earlier hit would already have left the loop.
                if (!TryCheckRiskAvailability(isin, dt, riskType, edition, out var hasRisk))
                    break;
                if (hasRisk > 0)
                {
                    // Example: currency reports no risk and percent reports a positive value, so i
                    // is 1 and the method returns 2. The fond and commodity types are never
                    // queried.
                    result = i + 1;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Возвращает код базового актива для позиции ПФИ
        /// </summary>
        /// <param name="pfiCode">Код ISIN при наличии или код акции MOEX</param>
        /// <param name="calcDate">Дата расчета</param>
        /// <returns>Код базового актива</returns>
        public static string GetBaseAssetCode(string pfiCode, object calcDate = null)
        {
            var date = calcDate.Parse(DateTime.Today.ToUnspecified());
            var pfiParams = GetPfiParams(pfiCode, date);
            // Returns an empty string whenever GetPfiParams gives null: no connection settings, an
            // empty code, no data from the service, or an error reported in the response.
            return pfiParams?.IsinBase ?? "";
        }

        /// <summary>
        /// УКС_ЭФИР_Расчет_Доли_Рыночного_Риска_Позиции_На_Капитал_для_Полного_Пересчета
        /// </summary>
        public static void CalcLoadOnCapital(string sheetName, string positionColumn, string resultColumn,
            string pfiMarkColumn, int firstRow, string marketRiskCellName, bool showProgress)
        {
            (bool Error, string Message) HasErrorsInColumns()
            {
                // Validates only that the four name parameters are non-empty. When all are present
                // it returns default, which is (false, null).
                if (string.IsNullOrEmpty(positionColumn))
                {
                    return (true, string.Format(RS.PositionColumnNameEmpty_Error, "positionColumn"));
                }
                if (string.IsNullOrEmpty(resultColumn))
                {
                    return (true, string.Format(RS.ResultsColumnNameEmpty_Error, "resultColumn"));
                }
                if (string.IsNullOrEmpty(pfiMarkColumn))
                {
                    return (true, string.Format(RS.MarkPfiColumnNameEmpty_Error, "pfiMarkColumn"));
                }
                if (string.IsNullOrEmpty(marketRiskCellName))
                {
                    return (true, string.Format(RS.MarketRiskCellEmpty_Error, "marketRiskCellName"));
                }
                return default;
            }

            // The application wrapper from GetExcel is disposed at the end of the using block, so
            // every Range obtained from it is only used inside this scope.
            using (var app = GetExcel())
            {
                Stopwatch stw = new Stopwatch();
                stw.Start();

                // Without an active worksheet the method returns without any message.
                var ws = app.ActiveSheet as Worksheet;
                if (ws == null)
                {
                    return;
                }

                (var error, var message) = HasErrorsInColumns();
                if (error)
                {
                    MessageBox.Show(message);
                    return;
                }

                if (string.IsNullOrEmpty(sheetName))
                    sheetName = ws.Name;

                var worksheet = app.Worksheets[sheetName] as Worksheet;

                // Each name may be a defined name or a plain column letter. GetColumnByDefinedName
                // turns it into the letter that is then joined with row numbers into A1 addresses
                // such as "D12".
                positionColumn = worksheet.GetColumnByDefinedName(positionColumn);
                resultColumn = worksheet.GetColumnByDefinedName(resultColumn);
                pfiMarkColumn = worksheet.GetColumnByDefinedName(pfiMarkColumn);

                var firstPositionRange = worksheet.Range($"{positionColumn}{firstRow}");
                // The market-risk cell is looked up on the application rather than the worksheet,
                // so its name or address may point to any sheet.
                var marketRiskCell = app.Range(marketRiskCellName);
                if (marketRiskCell == null)
                {
                    MessageBox.Show(string.Format(RS.InvalidMarketRiskAddress_Error, marketRiskCellName));
                    return;
                }
                // The data block runs from firstRow down to the row before the first empty cell in
                // the position column. If no empty cell is found, the calculation is refused.
                var emptyRow = SupportExcel.GetFirstEmptyRow(firstPositionRange);
                if (emptyRow == null)
                {
                    MessageBox.Show(RS.DataRangeNotFound_Error);
                    return;
                }
                var lastPositionRowIndex = emptyRow.Row - 1;

                var totalMarketRisk = 0.0;

                // The current status bar text is saved so it can be put back at the end. When text
                // is already shown, it becomes the progress title instead of the default caption.
                string statusbar = null;
                string progressBarTitle = null;
                decimal previosPercent = default;

                if (showProgress)
                {
                    statusbar = app.StatusBar as string;
                    progressBarTitle = statusbar.IsNone() ? RS.LoadOnCapitalProgess : statusbar;
                }

                // Automatic calculation stays off inside this scope, so cell values refresh only
                // at the explicit app.Calculate calls. This keeps the total and subtotal readings
                // in step with the position edits.
                using (new DisableAutoCalc(() => ws.Application))
                {
                    // Recalculates before the baseline is read, so the total reflects the current
                    // positions and not a stale value.
                    app.Calculate();

                    // If the total is not numeric, the method stops before any position cell has
                    // been changed.
                    if (!marketRiskCell.Value2.TryParse(out totalMarketRisk))
                    {
                        MessageBox.Show(RS.TotalMarketRiskUndefined_Error);
                        return;
                    }

                    for (int i = firstRow; i <= lastPositionRowIndex; i++)
                    {
                        if (showProgress)
                        {
                            // Example: firstRow 5 and last row 104 give 100 rows; at i = 55 the
                            // percent is 50/100 = 0.500, shown as 50.0%. Rounding to three
                            // decimals means the status bar is rewritten at most once per 0.1%
                            // step.
                            var percent = Math.Round((decimal)(i - firstRow) / (lastPositionRowIndex - firstRow + 1), 3);
                            if (percent != previosPercent)
                            {
                                previosPercent = percent;
                                app.StatusBar = $"{progressBarTitle}: {previosPercent:P1}";
                            }
                        }

                        var positionCell = worksheet.Range($"{positionColumn}{i}");
                        var resultCell = worksheet.Range($"{resultColumn}{i}");
                        var pfiMarkCell = worksheet.Range($"{pfiMarkColumn}{i}");

                        if (positionCell == null || resultCell == null || pfiMarkCell == null)
                            break;

                        // A row with anything in the PFI mark column was produced from a
                        // derivative. Its result is blanked, and its position is not zeroed on its
                        // own.
                        if (!string.IsNullOrEmpty(pfiMarkCell.Formula as string))
                        {
                            resultCell.Value2 = null;
                            continue;
                        }

                        // A non-numeric or empty position gets a blank result, and no
                        // recalculation is done for that row.
                        if (!positionCell.Value2.TryParse(out double position))
                        {
                            resultCell.Value2 = null;
                            continue;
                        }

                        // A zero position cannot change the total, so 0 is written directly and
                        // the costly recalculation is skipped.
                        if (position.IsZero())
                        {
                            resultCell.Value2 = 0.0;
                            continue;
                        }

                        // The cell's Formula text is captured before the cell is overwritten, so
                        // the finally block can put back either the formula or the original
                        // number.
                        var oldFormula = positionCell.Formula as string;
                        try
                        {
                            // Only this position is set to zero before recalculating. The
                            // difference between total and subtotal is this row's marginal
                            // contribution; for example, a total of 1000 and a subtotal of 940
                            // give 60.
                            positionCell.Value2 = 0.0;
                            app.Calculate();

                            if (!marketRiskCell.Value2.TryParse(out double subtotalMarketRisk))
                            {
                                MessageBox.Show(string.Format(RS.PartialMarketRiskUndefined_Error, i));
                                // Returning here still runs the finally block, which restores this
                                // row's position. Later rows keep their old results, and the final
                                // recalculation and status-bar restore below are not reached.
                                return;
                            }
                            var loadOnCapital = totalMarketRisk - subtotalMarketRisk;
                            resultCell.Value2 = loadOnCapital;
                        }
                        finally
                        {
                            // A saved formula is put back as a formula. Otherwise the parsed
                            // numeric value is written back.
                            if (!string.IsNullOrEmpty(oldFormula))
                                positionCell.Formula = oldFormula;
                            else
                                positionCell.Value2 = position;
                        }
                    }
                    // Recalculates once more after every position has been restored, so the sheet
                    // shows the real totals again.
                    app.Calculate();
                }
                stw.Stop();

                if (showProgress)
                {
                    app.StatusBar = statusbar;
                }
                // Reports the elapsed milliseconds of the whole run through the logger.
                Logger.Info(RS.LoadOnCapitalCalculationComplete, stw.ElapsedMilliseconds);
            }
        }
        
        public static object OptionValues(string id, DateTime date)
        {
            // An empty id or the "#N/D" marker gives an empty PositionReportData rather than null.
            // Null is returned only when the service has no data for a real id.
            if (id.IsNone() || id == "#N/D")
                return new PositionReportData();

            var optionValues = GetOptionValues(id, date);
            if (optionValues is null)
                return null;
            
            return new PositionReportData()
            {
                Gamma = Convert.ToDouble(optionValues.gamma),
                Vega = Convert.ToDouble(optionValues.vega),
                Sigma = Convert.ToDouble(optionValues.sigma),
                Delta = Convert.ToDouble(optionValues.delta),
                D1 = Convert.ToDouble(optionValues.d1),
                Strike = Convert.ToDouble(optionValues.strike),
                InstrumentCode = id
            };
        }

        /// <summary>
        /// УКС_ЭФИР_Расчет_Позиций_ПФИ, УКС_ЭФИР_Расчет_Позиций_ПФИ_ver25
        /// </summary>
        public static void ResolvePfiPositions2(string sheetFrom, string cellFrom, string sheetTo, 
            string cellTo, DateTime calculationDate, double currencyDimension, string linkColumn1, 
            string linkColumn2, object fillColor, string commentFormat, string markColumn, string moexPriceType)
        {
            // These zero-based coordinates are filled in by CheckParams and read later by the main
            // loop. The local function must therefore succeed before the loop uses them.
            int cellFromRow = 0;
            int cellFromColumn = 0;
            int cellToRow = 0;
            int cellToColumn = 0;
            int nLinkColumn1 = 0;
            int nLinkColumn2 = 0;
            int nMarkColumn = 0;

            bool CheckParams(Worksheet fromSheet, Worksheet toSheet)
            {
                // Only an exact zero (or a subnormal value) counts as zero here, because the
                // difference is compared with double.Epsilon.
                if (Math.Abs(currencyDimension - 0.0) < double.Epsilon)
                {
                    MessageBox.Show(RS.CurrencyDimensionInvalid_Error);
                    return false;
                }

                // A blank sheetFrom passes this check even when fromSheet is null. The test only
                // rejects a named sheet that could not be found.
                if (!sheetFrom.IsNone() && fromSheet == null)
                {
                    MessageBox.Show(string.Format(RS.UnknownExcelPage_Error, sheetFrom));
                    return false;
                }

                if (cellFrom.IsNone())
                {
                    MessageBox.Show(string.Format(RS.SourceDataAddressEmpty_Error, "cellFrom"));
                    return false;
                }

                //Получим координаты ячеек с исходными данными
                Range rg = fromSheet.Range(cellFrom);
                if (rg == null)
                {
                    MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, "cellFrom", cellFrom));
                    return false;
                }

                // Excel Row and Column are 1-based. They are stored minus one, and each later
                // Cells access adds one back.
                cellFromRow = rg.Row - 1;
                cellFromColumn = rg.Column - 1;

                if (!sheetTo.IsNone() && toSheet == null)
                {
                    MessageBox.Show(string.Format(RS.UnknownExcelPage_Error, sheetTo));
                    return false;
                }

                if (cellTo.IsNone())
                {
                    MessageBox.Show(string.Format(RS.DestinationDataAddressEmpty_Error, "cellTo"));
                    return false;
                }

                //Получим координаты ячеек с результатом
                rg = toSheet.Range(cellTo);
                if (rg == null)
                {
                    MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, "cellTo", cellTo));
                    return false;
                }

                cellToRow = rg.Row - 1;
                cellToColumn = rg.Column - 1;

                #region Проверка параметров linkColumn1 и linkColumn2

                // By default the two link columns are offsets 3 and 4 from the source start
                // column. For example, cellFrom in column B (index 1) gives link1 index 4 (column
                // E) and link2 index 5 (column F).
                if (linkColumn1.IsNone())
                {
                    nLinkColumn1 = cellFromColumn + 3;
                }
                else
                {
                    if (!TryGetColumnNumber(fromSheet, linkColumn1, out nLinkColumn1, nameof(linkColumn1)))
                        return false;
                }
                if (linkColumn2.IsNone())
                {
                    nLinkColumn2 = cellFromColumn + 4;
                }
                else
                {
                    if (!TryGetColumnNumber(fromSheet, linkColumn2, out nLinkColumn2, nameof(linkColumn2)))
                        return false;
                }

                #endregion

                // A mark column that cannot be resolved is not fatal. After TryGetColumnNumber
                // shows its message, nMarkColumn becomes -1, and PutResultAndLink then writes no
                // back-links.
                if(!markColumn.IsNone())
                {
                    if(!TryGetColumnNumber(toSheet, markColumn, out nMarkColumn, nameof(markColumn)))
                    {
                        nMarkColumn = -1;
                    }
                }

                return true;
            }


            #region Подготовка методов расчета позиции ПФИ

            // Positions for an option are computed at the strike price and then scaled by the
            // option delta. The base code comes from the PFI parameters; the currency code and
            // amounts come from the position pair.
            ResolvedPfiPositionResult CalculateOption(OptionsFieldsEx optionParams, double? contracts, 
                PfiParamsResponse pfiParams, string isin, DateTime expirationDate)
            {
                // A missing strike price is treated as zero.
                var strike_price = Convert.ToDouble(optionParams.strike_price ?? 0);
                
                var pair = CalcPositions(contracts, strike_price, currencyDimension, pfiParams);
                if(!pair.IsValid())
                    return null;

                // Option values are requested for the option's own code on the calculation date.
                // Without them no position is produced, and the caller clears the old links.
                var optionValues = GetOptionValues(isin, calculationDate);
                if (optionValues is null)
                    return null;

                double delta = Delta(optionValues, optionParams);
                var result = new ResolvedPfiPositionResult();
                // Each result block is one row of three cells, written in this order: instrument
                // code, position, expiration date.
                result.Base[0, 0] = pfiParams.IsinBase;
                result.Base[0, 1] = pair.First.Position * delta;
                // The base row gets an expiration only when the computed pair carries one. The
                // currency row always gets the option's expiration.
                if (pair.First.ExpirationDate != null)
                    result.Base[0, 2] = expirationDate;

                result.Currency[0, 0] = pair.Second.Code;
                result.Currency[0, 1] = pair.Second.Position * delta;
                result.Currency[0, 2] = expirationDate;
                
                return result;
            }

            // For futures and other non-options, the contracts and price read from the sheet are
            // turned into positions and copied unchanged, together with each side's code and
            // expiration.
            ResolvedPfiPositionResult CalculateNonOption(double? contracts, double? price, PfiParamsResponse pfiParams)
            {
                PositionsPair pair = CalcPositions(contracts, price, currencyDimension, pfiParams);
                if(!pair.IsValid())
                    return null;

                var result = new ResolvedPfiPositionResult();
                result.Base[0, 0] = pair.First.Code;
                result.Base[0, 1] = pair.First.Position;
                result.Base[0, 2] = pair.First.ExpirationDate;
                
                result.Currency[0, 0] = pair.Second.Code;
                result.Currency[0, 1] = pair.Second.Position;
                result.Currency[0, 2] = pair.Second.ExpirationDate;
                return result;
            }

            #endregion

            // Any exception is logged and then rethrown, so the caller still sees the failure.
            try
            {
                using (var excel = GetExcel())
                {
                    var activeSheet = excel.ActiveSheet as Worksheet;
                    // The active sheet supplies the default source and destination sheet names
                    // when these are not given.
                    if (activeSheet != null)
                    {
                        var name = activeSheet.Name;
                        if (string.IsNullOrEmpty(sheetFrom))
                            sheetFrom = name;
                        if (string.IsNullOrEmpty(sheetTo))
                            sheetTo = name;
                    }

                    var wsFrom = excel.Worksheets[sheetFrom] as Worksheet;
                    var wsTo = excel.Worksheets[sheetTo] as Worksheet;

                    if (!CheckParams(wsFrom, wsTo))
                        return;

                    Logger.Debug($"Расчет позиций ПФИ из: {sheetFrom}, R{cellFromRow}C{cellFromColumn}" +
                                 $" в: {sheetTo}, R{cellToRow}C{cellToColumn}, ссылки в колонках" +
                                 $" {nLinkColumn1} и {nLinkColumn2}");

                    using (new DisableAutoCalc(() => activeSheet.Application))
                    {
                        // readRow and writeRow are zero-based. writeRow only tells
                        // PutResultAndLink where to start looking for free rows on the portfolio
                        // sheet.
                        var readRow = cellFromRow;
                        var writeRow = cellToRow;
                        while (true)
                        {
                            //Прочитаем строку параметров
                            if (!(wsFrom.Range(wsFrom.Cells[readRow + 1, cellFromColumn + 1],
                                    wsFrom.Cells[readRow + 1, cellFromColumn + 3]).Value2 is object[,] linkingRange))
                                break;

                            // The scan stops at the first row whose code cell is not a non-empty
                            // string.
                            if (!(linkingRange[1, 1] is string paramsIsin) || string.IsNullOrEmpty(paramsIsin))
                                break;

                            // A link cell holds a formula such as ='Portfolio'!$C$10 pointing at
                            // the portfolio row created by an earlier run. Without the leading
                            // '=', the address resolves on wsTo even when it is sheet-qualified.
                            var link1Range = wsFrom.Cells[readRow + 1, nLinkColumn1 + 1];
                            var link1Formula = link1Range.Formula as string;
                            Range prevLink1Reference = null;
                            if (!string.IsNullOrEmpty(link1Formula) && link1Formula.Length > 1)
                            {
                                prevLink1Reference = wsTo.Range(link1Formula
                                    .Substring(1)); //Пропускаем знак равно
                            }

                            var link2Range = wsFrom.Cells[readRow + 1, nLinkColumn2 + 1];
                            var link2Formula = link2Range.Formula as string;
                            Range prevLink2Reference = null;
                            if (!string.IsNullOrEmpty(link2Formula) && link2Formula.Length > 1)
                            {
                                prevLink2Reference = wsTo.Range(link2Formula
                                    .Substring(1)); //Пропускаем знак равно
                            }

                            // Looks the code up in the options cache; a null result marks the
                            // instrument as not an option. A found entry also supplies the
                            // underlying symbol and the option expiry.
                            var oldPosition = _optionsCache.FindItems(new[] {new TypedId(paramsIsin)}).Item1.FirstOrDefault().Value;

                            //secid - это идентификатор derivative, isin - его код ISIN
                            var isOption = oldPosition != null; //Признак, что ПФИ является опционом
                            // For an option that is not on a share, parameters are requested for
                            // the underlying symbol. Share options and non-options use the code
                            // itself.
                            var pfiParams = GetPfiParams(isOption && !_pfiValidator.Value.IsShareOptionCode(paramsIsin)
                                ? oldPosition.underlying_symbol
                                : paramsIsin, calculationDate, moexPriceType);
                            // When parameters are unusable, the link formulas are blanked and the
                            // previously linked portfolio rows are deleted before moving on.
                            if (!pfiParams.IsValid())
                            {
                                ClearOldPositions(link1Range, link2Range, prevLink1Reference, prevLink2Reference);
                                readRow += 1;
                                continue;
                            }

                            //Дата сравнивается по дате расчета, включая случай, когда расчетная дата и дата экспирации
                            //совпадают. Тогда в момент расчета опционы исчезают, но иначе будут улетать на прошедшую дату
                            var date = isOption
                                ? oldPosition.end_option_exp.Value
                                : ExpirationDate(pfiParams.ExpirationDate);
                            // An expiry equal to the calculation date counts as expired. A
                            // non-option whose expiry text cannot be parsed gets DateTime.MinValue
                            // and is always cleared here.
                            if (date <= calculationDate)
                            {
                                ClearOldPositions(link1Range, link2Range, prevLink1Reference, prevLink2Reference);
                                readRow += 1;
                                continue;
                            }

                            //Позиция в деривативе может отсутствовать
                            var contracts = linkingRange[1, 2] as double?;
                            var price = linkingRange[1, 3] as double?;

                            ResolvedPfiPositionResult pair;
                            pair = isOption
                                ? CalculateOption(oldPosition, contracts, pfiParams, paramsIsin, date)
                                : CalculateNonOption(contracts, price, pfiParams);
                            if (pair is null)
                            {
                                ClearOldPositions(link1Range, link2Range, prevLink1Reference, prevLink2Reference);
                                readRow += 1;
                                continue;
                            }
                            
                            // The back-link has the form ='Sheet'!address and points to the
                            // derivative's code cell. It is written into the mark column of each
                            // portfolio row, and CleanupPortfolio later follows it.
                            var backLinkToDerivative = wsFrom.Cells[readRow + 1, cellFromColumn + 1].AddressLocal();

                            //Добавляются строки в портфель ЦБ для базового актива и валюты номинала
                            backLinkToDerivative = $"='{sheetFrom}'!" + backLinkToDerivative;
                            // The base-asset row is placed first and the currency row second. The
                            // returned row becomes the search start for the next write, so new
                            // rows are not placed over earlier ones.
                            writeRow = PutResultAndLink(writeRow, link1Range, prevLink1Reference, wsTo, cellToColumn,
                                nMarkColumn, fillColor, commentFormat, pair.Base, paramsIsin,
                                backLinkToDerivative);
                            writeRow = PutResultAndLink(writeRow, link2Range, prevLink2Reference, wsTo, cellToColumn,
                                nMarkColumn, fillColor, commentFormat, pair.Currency, paramsIsin,
                                backLinkToDerivative);

                            readRow++;
                        }
                    }

                    Logger.Info(RS.ResolvePfiPositionsComplete);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Ошибка при обработке позиций ПФИ", ex);
                throw;
            }
        }

        private static double Delta(OptionValuesFieldsEx optionValues, OptionsFieldsEx optionParams)
        {
            // Call or put is decided by the validator from the option's secid.
            bool isCall = _pfiValidator.Value.IsOptionCall(optionParams.secid);

            // A service-supplied delta is used directly: calls take its absolute value and puts
            // keep the sign as given.
            if (optionValues.delta.HasValue)
                return isCall
                    ? Convert.ToDouble(Math.Abs(optionValues.delta.Value))
                    : Convert.ToDouble(optionValues.delta.Value);
            
            decimal X = optionParams.strike_price ?? 0;
            // Without a delta, intrinsic moneyness is used: F − strike for calls and strike − F
            // for puts. Example: a call with F 105 and strike 100 has moneyness 5 and gets delta
            // 1, while a put at the same values has −5 and gets 0.
            decimal? moneyness = isCall
                ? optionValues.f - X
                : X - optionValues.f;
            
            if (moneyness < 0)
                return 0;
            else if (moneyness > 0)
                return isCall ? 1 : -1;

            // Reached at the money, and also when f is null, because lifted comparisons with a
            // null decimal are false. The delta is then 0.5 for a call or −0.5 for a put.
            return isCall ? 0.5 : -0.5;
        }

        /// <summary>
        /// УКС_ЭФИР_Очистка_Сводного_Портфеля
        /// </summary>
        public static void CleanupPortfolio(string sheetName, string positionColumn, string pfiMarkColumn, int firstRow)
        {
            // Set by CheckParams and then used by the outer method to find the last portfolio row.
            Range emptyRow = null;

            bool CheckParams(Worksheet portfolioSheet)
            {
                if (string.IsNullOrEmpty(positionColumn))
                {
                    MessageBox.Show(string.Format(RS.PositionColumnNameEmpty_Error, "positionColumn"));
                    return false;
                }
                // The column name is resolved only after the emptiness check. The resolved letter
                // replaces the captured parameter for the rest of the method.
                positionColumn = portfolioSheet.GetColumnByDefinedName(positionColumn);

                if (string.IsNullOrEmpty(pfiMarkColumn))
                {
                    MessageBox.Show(string.Format(RS.MarkPfiColumnNameEmpty_Error, "pfiMarkColumn"));
                    return false;
                }
                pfiMarkColumn = portfolioSheet.GetColumnByDefinedName(pfiMarkColumn);

                var rangeFirstLine = portfolioSheet.Range($"{positionColumn}{firstRow}");
                if (rangeFirstLine == null)
                {
                    MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, "positionColumn", positionColumn));
                    return false;
                }

                if (portfolioSheet.Range($"{pfiMarkColumn}{firstRow}") == null)
                {
                    MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, "pfiMarkColumn", pfiMarkColumn));
                    return false;
                }
                
                // The data end is the first empty cell below the first position cell. Without one,
                // cleanup is refused.
                emptyRow = SupportExcel.GetFirstEmptyRow(rangeFirstLine);
                if (emptyRow == null)
                {
                    MessageBox.Show(RS.DataRangeNotFound_Error);
                    return false;
                }

                return true;
            }

            using (var app = GetExcel())
            {
                var ws = app.ActiveSheet as Worksheet;
                if (ws == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(sheetName))
                    sheetName = ws.Name;

                if (!(app.Worksheets[sheetName] is Worksheet worksheet))
                {
                    Logger.Error("Could not get sheet by name " + sheetName);
                    return;
                }

                if (!CheckParams(worksheet))
                    return;

                var lastPositionRowIndex = emptyRow.Row - 1;

                var referencesToDelete = new List<Range>();
                for (int i = firstRow; i <= lastPositionRowIndex; i++)
                {
                    var pfiMarkCell = worksheet.Range($"{pfiMarkColumn}{i}");

                    if (pfiMarkCell is null)
                        break;

                    // "#REF!" inside the mark formula means the linked derivative cell was
                    // deleted. Such rows are queued for deletion without further checks.
                    if (pfiMarkCell.Formula is string pfiMarkFormula && pfiMarkFormula.Contains("#REF!"))
                    {
                        //Удаляем строку, так как ссылка в Excel битая, значить позиция из деривативов удалена
                        //и портфель считать нельзя из за этого. Тем более, буваются ситуации, когда позиции в деривативах
                        //на одной строке, а позиции в портфеле на другой, что необходимо учесть при удалении.
                        referencesToDelete.Add(pfiMarkCell.EntireRow);
                        continue;
                    }

                    var refToDerivativeRow = pfiMarkCell.Formula as string;
                    // Cells that hold no formula are left alone.
                    if (refToDerivativeRow.IsNone() || !refToDerivativeRow.StartsWith("="))
                        continue;

                    // Takes the sheet name from the text between '=' and the first '!', with
                    // quotes trimmed. For example, ='Derivs'!$B$7 gives Derivs.
                    string sheetNameInRef = refToDerivativeRow.Substring(1).Split('!').First().Trim('\'');

                    // An unknown sheet ends the whole cleanup. Rows already queued are not deleted
                    // in that case.
                    if (!(app.Worksheets[sheetNameInRef] is Worksheet sheetOfDerivative))
                    {
                        //не нашли excel лист по имени- какая-то ошибка в link
                        //неизвестная ошибка- выдать ошибку
                        Logger.Error("Could not get sheet by name " + sheetNameInRef);
                        return;
                    }

                    // The full sheet-qualified address without '=' is resolved to find the
                    // derivative cell that the portfolio row depends on.
                    var refRangeInFormula = sheetOfDerivative.Range(refToDerivativeRow.Substring(1));
                    if (refRangeInFormula == null)
                        continue;

                    // An empty derivative cell means the derivative is gone, so the portfolio row
                    // is queued for deletion.
                    if (refRangeInFormula.Value2 == null)
                        referencesToDelete.Add(pfiMarkCell.EntireRow);
                }

                // Rows are collected first and deleted afterwards in scan order, with automatic
                // calculation off during the deletes.
                if (referencesToDelete.Count > 0)
                {
                    using (new DisableAutoCalc(() => ws.Application))
                    {
                        foreach (var pair in referencesToDelete)
                        {
                            pair.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// УКС_ЭФИР_Расчет_Доли_Рыночного_Риска_Позиции_На_Капитал_Комплексный
        /// </summary>
        public static void CalcComplexLoadOnCapital(string sheetName, object basePositionLinks, int basePositionOffset, 
            string resultColumn, int firstRow, string marketRiskCellName, bool showProgress)
        {
            // Both are set inside CheckArguments and used later by the main loop.
            Range usedRange = null;
            Range marketRiskCell = null;

            bool CheckArguments(Worksheet worksheet, out Array links)
            {
                links = null;
                // basePositionLinks must arrive as an array, for example a list of column names
                // passed from a worksheet call. A multi-dimensional array is rejected next.
                if (!(basePositionLinks is Array linksArray))
                {
                    MessageBox.Show(RS.BasePositionLinksNotAnArray_Error);
                    return false;
                }
                links = linksArray;

                if (links.Rank > 1)
                {
                    MessageBox.Show(RS.BasePositionLinksNotAVector_Error);
                    return false;
                }

                if (string.IsNullOrEmpty(resultColumn))
                {
                    MessageBox.Show(string.Format(RS.ResultsColumnNameEmpty_Error, "resultColumn"));
                    return false;
                }

                if (string.IsNullOrEmpty(marketRiskCellName))
                {
                    MessageBox.Show(string.Format(RS.MarketRiskCellEmpty_Error, "marketRiskCellName"));
                    return false;
                }

                resultColumn = worksheet.GetColumnByDefinedName(resultColumn);
                if (worksheet.Range($"{resultColumn}{firstRow}") == null)
                {
                    MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, "resultColumn", resultColumn));
                    return false;
                }

                // Resolved through the application, so the market-risk name may refer to a cell on
                // another sheet.
                marketRiskCell = worksheet.Application.Range(marketRiskCellName);
                if (marketRiskCell == null)
                {
                    MessageBox.Show(string.Format(RS.InvalidMarketRiskAddress_Error, marketRiskCellName));
                    return false;
                }

                // The row count of UsedRange is later used as the last line index to scan.
                usedRange = worksheet.UsedRange;
                if (usedRange == null)
                {
                    MessageBox.Show(RS.DataRangeNotFound_Error);
                    return false;
                }

                return true;
            }

            using (var app = GetExcel())
            {
                Stopwatch stw = new Stopwatch();
                stw.Start();

                var ws = app.ActiveSheet as Worksheet;
                if (ws == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(sheetName))
                    sheetName = ws.Name;
                // When another sheet is named, the work moves to that sheet. ws is replaced with
                // it for all later steps.
                if (sheetName != ws.Name)
                    ws = app.Worksheets[sheetName] as Worksheet;

                if (!CheckArguments(ws, out Array links))
                    return;

                // Invalid columns produce a message inside GetLinkColumns. With no usable column
                // the method returns.
                var columns = GetLinkColumns(ws, links, firstRow, basePositionLinks);
                if (!columns.HasAny())
                    return;

                var totalLines = usedRange.Rows.Count;

                string statusbar = null;
                string progressBarTitle = null;
                decimal previosPercent = default;

                if (showProgress)
                {
                    statusbar = ws.Application.StatusBar as string;
                    progressBarTitle = string.IsNullOrEmpty(statusbar) ? RS.LoadOnCapitalProgess : statusbar;
                }

                using (new DisableAutoCalc(() => ws.Application))
                {
                    app.Calculate();

                    // A cell that evaluates to an Excel error is rejected even before parsing.
                    // This also covers an error value that would otherwise parse as a number.
                    if (marketRiskCell.Errors[XlErrorChecks.xlEvaluateToError].Value
                        || !marketRiskCell.Value2.TryParse(out double totalMarketRisk))
                    {
                        MessageBox.Show(RS.TotalMarketRiskUndefined_Error);
                        return;
                    }

                    for (int line = firstRow; line <= totalLines; line++)
                    {
                        if (showProgress)
                        {
                            var percent = Math.Round((decimal)(line - firstRow) / (totalLines - firstRow + 1), 3);
                            if (percent != previosPercent)
                            {
                                previosPercent = percent;
                                app.StatusBar = $"{progressBarTitle}: {previosPercent:P1}";
                            }
                        }

                        var allPositionsRange = new List<Range>();
                        var allPositionValues = new List<double?>();
                        var formulas = new List<string>();

                        // Each link column on this line holds a formula pointing at a portfolio
                        // cell. Offsetting it by basePositionOffset columns gives the position
                        // cell; for example, =Portfolio!$C$12 with offset 2 gives E12.
                        foreach (var reference in columns)
                        {
                            var derivativesRange = ws.Range($"{reference}{line}");
                            if (derivativesRange == null)
                                continue;

                            if (!(derivativesRange.Formula is string positionFormula))
                                continue;

                            if (string.IsNullOrEmpty(positionFormula) || positionFormula.Length <= 1)
                                continue;

                            Range portfolioRange = app.Range(positionFormula.Substring(1)); //Пропускаем знак равно
                            if (portfolioRange == null)
                                continue;

                            var positionRange = portfolioRange.Offset(0, basePositionOffset);
                            allPositionsRange.Add(positionRange);

                            // A non-numeric position is still recorded, with a null value and its
                            // formula, so that it is zeroed with the others and restored exactly
                            // in the finally block.
                            if (!positionRange.Value2.TryParse(out double position))
                            {
                                allPositionValues.Add(null);
                                formulas.Add(positionRange.Formula?.ToString());
                                continue;
                            }
                            else
                            {
                                allPositionValues.Add(position);
                                formulas.Add(positionRange.Formula?.ToString());
                            }
                        }

                        var resultCell = ws.Range($"{resultColumn}{line}");
                        if (resultCell == null)
                            break;

                        // A line with no usable link gets a blank result.
                        if (!allPositionValues.Any())
                        {
                            resultCell.Value2 = null;
                            continue;
                        }

                        // When every linked position is zero or non-numeric, nothing can change
                        // the total, so 0 is written without recalculating.
                        if (allPositionValues.All(pos => (pos ?? 0).IsZero()))
                        {
                            resultCell.Value2 = 0.0;
                            continue;
                        }

                        try
                        {
                            // All positions linked from this line are zeroed together. The
                            // difference is their combined contribution, not the sum of
                            // single-position contributions.
                            foreach (var range in allPositionsRange)
                            {
                                range.Value2 = 0.0;
                            }
                            app.Calculate();

                            if (marketRiskCell.Errors[XlErrorChecks.xlEvaluateToError].Value
                                || !marketRiskCell.Value2.TryParse(out double subtotalMarketRisk))
                            {
                                MessageBox.Show(string.Format(RS.PartialMarketRiskUndefined_Error, line));
                                return;
                            }

                            var loadOnCapital = totalMarketRisk - subtotalMarketRisk;
                            resultCell.Value2 = loadOnCapital;
                        }
                        finally
                        {
                            // The three lists were appended in step, so index i matches the same
                            // cell in each. A saved formula is restored first, otherwise the saved
                            // value, which may be null.
                            for (int i = 0; i < allPositionsRange.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(formulas[i]))
                                    allPositionsRange[i].Formula = formulas[i];
                                else
                                    allPositionsRange[i].Value2 = allPositionValues[i];
                            }
                        }
                    }
                    app.Calculate();
                }
                stw.Stop();

                if (showProgress)
                {
                    app.StatusBar = statusbar;
                }
                Logger.Info(RS.LoadOnCapitalCalculationComplete, stw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Loops from the array's own lower to upper bound, because arrays from Excel are usually
        /// 1-based. Non-string or empty entries are skipped; an entry that fails to resolve shows a
        /// message and returns null.
        /// </summary>
        private static List<string> GetLinkColumns(Worksheet worksheet, Array links, int firstRow, object basePositionLinks)
        {
            var columns = new List<string>();
            for (int i = links.GetLowerBound(0); i <= links.GetUpperBound(0); i++)
            {
                if (!(links.GetValue(i) is string column) || string.IsNullOrEmpty(column))
                    continue;

                column = worksheet.GetColumnByDefinedName(column);
                if (worksheet.Range($"{column}{firstRow}") == null)
                {
                    MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, "basePositionLinks",
                        basePositionLinks));
                    return null;
                }
                
                columns.Add(column);
            }
            return columns;
        }
        
        /// <summary>
        /// УКС_ЭФИР_Удаление_Деривативов
        /// </summary>
        public static void DeletePfi(string pfiCodeColumn, string baseAssetLinkColumn, string currencyLinkColumn)
        {
            using (var app = GetExcel())
            {
                var ws = app.ActiveSheet as Worksheet;
                if (ws == null)
                {
                    return;
                }

                // CheckSelection also asks the user to confirm. Declining or an unusable selection
                // leaves the sheet unchanged.
                if (!CheckSelection(app, out dynamic areas))
                    return;

                //У каждого ПФИ указаны адреса зависимых позиций, в колонках 
                //"Формула для расчета позиции в базовом активе на портфеле ЦБ" и "Формула для расчета
                //позиции в валюте на портфеле ЦБ". По адресу формулы можно узнать строку, которую тоже
                //надо удалить, так как она ведет на ПФИ.

                //Добавляем коллекцию строк excel
                //В конце обязательно добавим строку удаляемых ПФИ
                var areaAddresses = new List<object>();
                //Перебор областей excel в выделенном диапазоне
                for (int i = 1; i <= areas.Count; i++)
                {
                    // Areas is a dynamic COM collection indexed from 1.
                    var area = areas.Item(i);
                    if (area == null)
                        continue;

                    var firstAreaRow = area.Row;
                    var areaRowsCount = area.Rows.Count;
                    for (var row = firstAreaRow; row < firstAreaRow + areaRowsCount; row++)
                    {
                        //Получаем адреса ячеек с зависимыми ПФИ
                        Range baseAssetLinkRange = ws.Range($"{baseAssetLinkColumn}{row}");
                        string address = baseAssetLinkRange.Formula as string;

                        // A derivative row without a base-asset link formula is skipped
                        // completely, and its own row is not deleted either.
                        if (address.IsNone() || address[0] != '=')
                            continue;

                        // The formula text without '=' is resolved as an address, and the whole
                        // referenced portfolio row is queued.
                        Range baseInstrRangeRefs = ws.Range(address.Substring(1));
                        if (baseInstrRangeRefs != null)
                            areaAddresses.Add(baseInstrRangeRefs.EntireRow);

                        address = ws.Range($"{currencyLinkColumn}{row}")?.Formula as string;
                        // When the currency link is missing, only the base-asset row and the
                        // derivative's own row are queued.
                        if (!address.IsNone() && address[0] == '=') //Задан адрес
                        {
                            Range currencyRangeRefs = ws.Range(address.Substring(1));
                            if (currencyRangeRefs != null)
                                areaAddresses.Add(currencyRangeRefs.EntireRow);
                        }

                        // The derivative's own row is queued after its dependent portfolio rows.
                        areaAddresses.Add(baseAssetLinkRange.EntireRow);
                    }
                }

                using (new DisableAutoCalc(() => ws.Application))
                {
                    // The queued rows are deleted in order, with automatic calculation off.
                    foreach (dynamic address in areaAddresses)
                    {
                        address.Delete();
                    }
                }
            }
        }

        private static bool CheckSelection(Application app, out dynamic areas)
        {
            areas = null;
            dynamic selection = app.Selection;
            if (selection == null)
                return false;

            try
            {
                // Calling Address() through dynamic throws when the selection is not a range, such
                // as a chart or shape. The catch turns that into a message.
                string address = selection.Address();
                areas = selection.Areas;
                Logger.Trace("Удаляются ПФИ с адресами: " + address);
            }
            catch (Exception)
            {
                MessageBox.Show(RS.NonRangeSelected_Error);
                return false;
            }

            if (areas == null)
            {
                MessageBox.Show(RS.EmptySelection_Error);
                return false;
            }

            // Answering No cancels the deletion.
            if (MessageBox.AskYesNo(RS.DeletePFIWarning_Text, RS.DeletePFIWarning_Caption) == DialogResult.No)
                return false;

            return true;
        }

        /// <summary>
        /// Клонирование блоков строк в разделе ввода ОПР на основе шаблона ОПР
        /// </summary>
        public static int CloneOprBlocks(string reportCurrenciesRange,
            int reportOprRow,
            string portfolioSheetName,
            string nominalCurrencyColumn,
            int portfolioFirstRow,
            string oprSheetName,
            string oprCurrencyColumn,
            string oprValueColumn,
            string oprTemplateSheetName,
            int oprTemplateFirstRow,
            int oprTemplateLastRow)
        {
            // These are filled in by the local Init function and shared by the rest of the method.
            Range portfolioUsedRange = null;
            Worksheet portfolioSheet = null;

            Worksheet oprWorksheet = null;

            Worksheet oprTemplateWorksheet = null;

            using (var app = GetExcel())
            {
                (bool Success, string Message) Init()
                {
                    if (string.IsNullOrEmpty(portfolioSheetName))
                    {
                        return (false, string.Format(RS.EmptyParameter_Error, nameof(portfolioSheetName)));
                    }

                    if (string.IsNullOrEmpty(reportCurrenciesRange))
                    {
                        return (false, string.Format(RS.EmptyParameter_Error, nameof(reportCurrenciesRange)));
                    }


                    // Sheets are matched by exact name. A missing sheet ends the method with a
                    // message and a return value of 0.
                    portfolioSheet = app.Worksheets.OfType<Worksheet>().FirstOrDefault(ws => ws.Name == portfolioSheetName);

                    if (portfolioSheet == null)
                    {
                        return (false, string.Format(RS.SheetNotFound_Error, nameof(CloneOprBlocks), nameof(portfolioSheetName)));
                    }

                    oprWorksheet = app.Worksheets.OfType<Worksheet>().FirstOrDefault(ws => ws.Name == oprSheetName);

                    if (oprWorksheet == null)
                    {
                        return (false, string.Format(RS.SheetNotFound_Error, nameof(CloneOprBlocks), nameof(oprSheetName)));
                    }

                    oprTemplateWorksheet = app.Worksheets.OfType<Worksheet>().FirstOrDefault(ws => ws.Name == oprTemplateSheetName);

                    if (oprTemplateWorksheet == null)
                    {
                        return (false, string.Format(RS.SheetNotFound_Error, nameof(CloneOprBlocks), nameof(oprTemplateSheetName)));
                    }

                    portfolioUsedRange = portfolioSheet.UsedRange;
                    if (portfolioUsedRange == null)
                    {
                        return (false, RS.DataRangeNotFound_Error);
                    }
                    return (true, string.Empty);
                }

                var init = Init();
                if (!init.Success)
                {
                    MessageBox.Show(init.Message);
                    return 0;
                }

                nominalCurrencyColumn = portfolioSheet.GetColumnByDefinedName(nominalCurrencyColumn);
                oprCurrencyColumn = oprWorksheet.GetColumnByDefinedName(oprCurrencyColumn);
                oprValueColumn = oprWorksheet.GetColumnByDefinedName(oprValueColumn);


                // Values are read from the nominal currency column of the portfolio. Empty cells
                // drop out because GetValues uses OfType.
                var currencyValues = GetPortfolioCurrencies();
                if (currencyValues.HasAny())
                {
                    // Non-string entries, such as numbers or Excel error codes, mean a currency
                    // could not be determined. The user is warned, and the run continues.
                    if(!currencyValues.All(o => o is string))
                        WarnUser("Валюты номинала определены не у всех инструментов, поэтому их надо уточнить вручную во избежание ошибок в расчете.");
                }

                IEnumerable<object> GetPortfolioCurrencies()
                {
                    // A first row below the used range means there is no data, and an empty
                    // sequence is returned.
                    if (portfolioFirstRow > portfolioUsedRange.LastRow())
                        return Enumerable.Empty<object>();

                    using (var nominalCurrencyCellRange = portfolioSheet.Range($"{nominalCurrencyColumn}{portfolioFirstRow}:{nominalCurrencyColumn}{portfolioUsedRange.LastRow()}"))
                    {
                        return GetValues(nominalCurrencyCellRange);
                    }
                }

                var reportCurrenciesRangeValue = app.Range(reportCurrenciesRange);
                // portfolioSheetName2 holds the name of the sheet containing the report currencies
                // range. It is used to build the cross-sheet formulas below.
                var portfolioSheetName2 = reportCurrenciesRangeValue.Worksheet.Name;
                var reportCurrencies = GetCurrencies(GetValues(reportCurrenciesRangeValue));
                var usedCurrencies = GetCurrencies(currencyValues);

                // Any currency in the portfolio that is missing from the report list stops the run
                // with a warning, and 0 is returned. For example, a portfolio with {USD, EUR, CNY}
                // and a report with {USD, EUR} warns about CNY.
                if (!usedCurrencies.IsSubsetOf(reportCurrencies))
                {
                    usedCurrencies.ExceptWith(reportCurrencies);
                    WarnUser(string.Format(RS.UnsupportedCurrencies_Warning, string.Join(", ", usedCurrencies.ToArray())));
                    return 0;
                }

                // A block is needed only for currencies that are used and whose report cell in
                // reportOprRow has no formula yet. A repeated run therefore does not clone a block
                // twice for the same currency.
                var currenciesToCreateAndTheirColumns = GetCurrenciesToCreate(reportOprRow, reportCurrenciesRangeValue, usedCurrencies);

                if (currenciesToCreateAndTheirColumns.Count == 0)
                    return 0;

                Range usedRange = oprWorksheet.UsedRange;

                // GetLastFilledRow scans upward through the first 20 columns and returns a
                // zero-based row. Adding 1 gives the 1-based last filled row, or 0 when nothing is
                // found.
                var lastOprRowLineWithData = GetLastFilledRow(oprWorksheet, usedRange.Rows.Count, 0, 20) + 1;

                // Height of the template block. For example, template rows 10 to 14 give 5.
                int shift = oprTemplateLastRow - oprTemplateFirstRow + 1;

                using (new DisableAutoCalc(() => app))
                using (var src = oprTemplateWorksheet.Range($"{oprTemplateFirstRow}:{oprTemplateLastRow}"))
                {
                    foreach (var currencyToReportColumn in currenciesToCreateAndTheirColumns)
                    {
                        // The template rows are pasted starting at the first row after the
                        // existing data. The one-row destination is enough for Copy to place the
                        // whole block.
                        using (var dest = oprWorksheet.Range($"{lastOprRowLineWithData + 1}:{lastOprRowLineWithData + 1}"))
                        {
                            src.Copy(dest);
                        }
                        // The currency cell is on the last row of the new block. For example, last
                        // filled row 40 and shift 5 give a block in rows 41 to 45, with the
                        // currency cell in row 45.
                        var destinationCurrencyCell = oprWorksheet.Range($"{oprCurrencyColumn}{lastOprRowLineWithData + shift}");
                        string addressLocal = reportCurrenciesRangeValue.Worksheet.Cells[reportCurrenciesRangeValue.Row, currencyToReportColumn.Value].AddressLocal();
                        if (!string.IsNullOrEmpty(addressLocal))
                        {
                            // Links the block's currency cell to the report header cell of that
                            // currency.
                            destinationCurrencyCell.Formula = $"='{portfolioSheetName2}'!{addressLocal}";
                        }

                        // In the report, the currency's cell in reportOprRow gets a formula to the
                        // block's value cell. This formula also marks the currency as done for
                        // GetCurrenciesToCreate on later runs.
                        destinationCurrencyCell = reportCurrenciesRangeValue.Worksheet.Cells[reportOprRow, currencyToReportColumn.Value];
                        string addressLocal2 = oprWorksheet.Range($"{oprValueColumn}{lastOprRowLineWithData + shift}").AddressLocal();
                        if (!addressLocal2.IsNone())
                        {
                            destinationCurrencyCell.Formula = $"='{oprSheetName}'!{addressLocal2}";
                        }
                        // Moves the insertion point below the block just written, so the next
                        // currency goes after it.
                        lastOprRowLineWithData += shift;
                    }
                }
                // A full rebuild recalculates every formula, including the links created above.
                app.CalculateFullRebuild();

                return currenciesToCreateAndTheirColumns.Count;
            }
        }

        private static void WarnUser(string warning)
        {
            Logger.Warn(warning);
            // During bulk calculation the warning is collected in EfirApi.Warnings instead of
            // opening a dialog.
            if (Environment.IsBulkCalculating)
                EfirApi.Warnings.Add(warning);
            else
                MessageBox.ShowWarning(warning);
        }

        private static Dictionary<string, int> GetCurrenciesToCreate(int reportOprRow, Range range, HashSet<string> usedCurrencies)
        {
            var currencies = new Dictionary<string, int>();
            foreach (Range column in range.Columns)
            {
                // A column qualifies when its header is a non-empty used currency and its cell in
                // reportOprRow has no formula. Dictionary.Add throws if the same currency appears
                // in two header columns.
                if (column.Value2.TryParse(out string currency)
                    && !currency.IsNone()
                    && usedCurrencies.Contains(currency)
                    && (range.Worksheet.Cells[reportOprRow, column.Column].Formula as string).IsNone())
                    currencies.Add(currency, column.Column);
            }
            return currencies;
        }

        private static HashSet<string> GetCurrencies(IEnumerable<object> values)
        {
            // Keeps only distinct strings, then removes the empty string and the "#ERROR" and
            // "#CONFIG" markers.
            var currencies = new HashSet<string>(values.OfType<string>());
            currencies.Remove(string.Empty);
            currencies.Remove("#ERROR");
            currencies.Remove("#CONFIG");
            return currencies;
        }

        /// <summary>
        /// A multi-cell range gives a 2-D array, which is flattened with OfType so nulls are
        /// skipped. A single string cell gives one item, and any other single value gives an empty
        /// sequence.
        /// </summary>
        private static IEnumerable<object> GetValues(Range range) =>
            range.Value is object[,] arr ? arr.OfType<object>() :
                range.Value is string strValue ? new List<object> { strValue } : Enumerable.Empty<object>();
        #endregion

        /// <summary>
        /// Заполнение информации для расчета на портфеле ЦБ
        /// </summary>
        public static void FillCommodityList(
            string portfolioSheetName, 
            int portfolioFirstRow, 
            string instrumentNameColumn, 
            string positionColumn,
            string commodityRiskColumn, 
            string commoditySheetName, 
            int commodityFirstRow, 
            string commodityNameColumn,
            string formulaColumnFrom, 
            string formulaColumnTo, 
            string companyIdColumn = null,
            string companyIdCommodityColumn = null)
        {
            // Filled in by the local Init function and read by the other local functions below.
            string bankColumn = null;
            int instrumentNameColumnIndex = 0;
            int commodityRiskColumnIndex = 0;
            int commodityNameColumnIndex = 0;
            string commodityCodeColumn = string.Empty;
            int formulaColumnToIndex = 0;

            // Without connection settings, no lookups can be made, so the user is warned before
            // any sheet is touched.
            if (!EfirAddin.Session.IsConnectionSettingsAvailable())
            {
                Logger.Warn("FillCommodityList: не заданы параметры подключения к Efir.DataHub");
                MessageBox.ShowWarning("FillCommodityList: не заданы параметры подключения к Efir.DataHub", RS.CompRoot_Error);
                return;
            }

            using (var app = GetExcel())
            {
                // A missing portfolio or commodity sheet ends the method without a message.
                if (!(app.Worksheets[portfolioSheetName] is Worksheet portfolioSheet))
                    return;

                if (!(app.Worksheets[commoditySheetName] is Worksheet commoditySheet))
                    return;

                if (!Init(portfolioSheet, commoditySheet)) return;

                // Обрабатываем ячейки

                int companyIdColumnToIndex = 0;
                int companyIdCommodityColumnToIndex = 0;
                // Company ids are used only when both company columns are given.
                if (!companyIdColumn.IsNone() && !companyIdCommodityColumn.IsNone())
                {
                    ConvertColumnNameToIndex(portfolioSheet, companyIdColumn, nameof(companyIdColumn), out companyIdColumnToIndex);
                    ConvertColumnNameToIndex(portfolioSheet, companyIdCommodityColumn, nameof(companyIdCommodityColumn), out companyIdCommodityColumnToIndex);
                }

                var wb = app.ActiveWorkbook;
                using (new DisableAutoCalc(() => wb.Application))
                {
                    // The previous list is cleared before being rebuilt, so rows that are gone
                    // from the portfolio disappear.
                    ClearingCommodityList(commoditySheet);

                    var allCommodity = AddCommodityFromPortfolio(portfolioSheet, companyIdColumnToIndex);
                    if (allCommodity.Count == 0)
                        return;

                    // Returns the zero-based index just past the last written row.
                    // DraggingFormulas uses it as the 1-based last row.
                    var currentRowIndex = AddCommodityToList(commoditySheet, allCommodity, companyIdCommodityColumnToIndex);

                    DraggingFormulas(commoditySheet, currentRowIndex);
                }
            }

            bool Init(Worksheet portfolioSheet, Worksheet commoditySheet)
            {
                // The bank column is optional; null means there is no BankName column.
                bankColumn = GetBankColumn(portfolioSheet);

                if (string.IsNullOrEmpty(portfolioSheetName))
                {
                    MessageBox.Show(string.Format(RS.EmptyParameter_Error, nameof(portfolioSheetName)));
                    return false;
                }

                if (string.IsNullOrEmpty(instrumentNameColumn))
                {
                    MessageBox.Show(string.Format(RS.EmptyParameter_Error, nameof(instrumentNameColumn)));
                    return false;
                }
                instrumentNameColumn = portfolioSheet.GetColumnByDefinedName(instrumentNameColumn);

                if (string.IsNullOrEmpty(positionColumn))
                {
                    MessageBox.Show(string.Format(RS.EmptyParameter_Error, nameof(positionColumn)));
                    return false;
                }
                positionColumn = portfolioSheet.GetColumnByDefinedName(positionColumn);


                if (string.IsNullOrEmpty(commodityRiskColumn))
                {
                    MessageBox.Show(string.Format(RS.EmptyParameter_Error, nameof(commodityRiskColumn)));
                    return false;
                }
                commodityRiskColumn = portfolioSheet.GetColumnByDefinedName(commodityRiskColumn);

                if (string.IsNullOrEmpty(commoditySheetName))
                {
                    MessageBox.Show(string.Format(RS.EmptyParameter_Error, nameof(commoditySheetName)));
                    return false;
                }

                commodityNameColumn = commoditySheet.GetColumnByDefinedName(commodityNameColumn);
                if (string.IsNullOrEmpty(commodityNameColumn))
                {
                    MessageBox.Show(string.Format(RS.EmptyParameter_Error, nameof(commodityNameColumn)));
                    return false;
                }

                if (!ConvertColumnNameToIndex(portfolioSheet, instrumentNameColumn, nameof(instrumentNameColumn), out instrumentNameColumnIndex))
                    return false;
                if (!ConvertColumnNameToIndex(portfolioSheet, positionColumn, nameof(positionColumn), out _))
                    return false;
                if (!ConvertColumnNameToIndex(portfolioSheet, commodityRiskColumn, nameof(commodityRiskColumn), out commodityRiskColumnIndex))
                    return false;
                commodityNameColumn = commoditySheet.GetColumnByDefinedName(commodityNameColumn);
                if (!ConvertColumnNameToIndex(portfolioSheet, commodityNameColumn, nameof(commodityNameColumn), out commodityNameColumnIndex))
                    return false;
                formulaColumnFrom = commoditySheet.GetColumnByDefinedName(formulaColumnFrom);
                if (!ConvertColumnNameToIndex(portfolioSheet, formulaColumnFrom, nameof(formulaColumnFrom), out _))
                    return false;
                formulaColumnTo = commoditySheet.GetColumnByDefinedName(formulaColumnTo);
                if (!ConvertColumnNameToIndex(portfolioSheet, formulaColumnTo, nameof(formulaColumnTo), out formulaColumnToIndex))
                    return false;

                // Commodity codes found by lookup are written back to the portfolio column named
                // by the CommodityCode defined name.
                commodityCodeColumn = portfolioSheet.GetColumnByDefinedName("CommodityCode");
                return true;
            }

            void ClearingCommodityList(Worksheet commoditySheet)
            {
                var lastCommodityRow = SupportExcel.GetFirstEmptyRow(commoditySheet.Range($"{commodityNameColumn}{commodityFirstRow}"));
                if (lastCommodityRow == null)
                    return;

                // Row − 2 is the zero-based index of the last filled row. For example,
                // commodityFirstRow 5 and first empty row 12 give 10, so rows 5 to 11 are cleared;
                // an empty list gives 3, which is less than 4, so nothing is cleared.
                var lastCommodityIntRow = lastCommodityRow.Row - 2;
                if (lastCommodityIntRow >= commodityFirstRow - 1)
                {
                    commoditySheet
                        .Range(commoditySheet.Cells[commodityFirstRow, commodityNameColumnIndex + 1],
                            commoditySheet.Cells[lastCommodityIntRow + 1, formulaColumnToIndex + 1])
                        .Value2 = null;
                }
            }

            List<CommodityKey> AddCommodityFromPortfolio(Worksheet portfolioSheet, int companyIdColumnToIndex)
            {
                List<CommodityKey> allCommodity = new List<CommodityKey>();

                var lastPortfolioRow = SupportExcel.GetFirstEmptyRow(portfolioSheet.Cells[portfolioFirstRow - 1 + 1, instrumentNameColumnIndex + 1]);
                if (lastPortfolioRow == null)
                    return allCommodity;

                var lastPortfolioRowInt = lastPortfolioRow.Row - 2;
                for (int i = portfolioFirstRow - 1; i <= lastPortfolioRowInt; i++)
                {
                    var securityName = portfolioSheet.Cells[i + 1, instrumentNameColumnIndex + 1].Value2 as string;
                    // Only rows with an instrument name and a commodity-risk flag that parses as
                    // true are considered.
                    if (string.IsNullOrEmpty(securityName) ||
                        !portfolioSheet.Cells[i + 1, commodityRiskColumnIndex + 1].Value2.TryParse(out bool flag) ||
                        !flag)
                        continue;

                    // The dictionary service maps the instrument name to a commodity code. Names
                    // without a match are skipped.
                    var instr = _dictionaryApi.GetCommodityCode(securityName);
                    if (instr is null)
                        continue;

                    portfolioSheet.Range($"{commodityCodeColumn}{i + 1}").Value = instr.EfirCode;
                    var record = new CommodityKey() { Code = instr.EfirCode };

                    if (!companyIdColumn.IsNone())
                    {
                        var company = portfolioSheet.Cells[i + 1, companyIdColumnToIndex + 1].Value2 as string;
                        record.CompanyName = company;
                    }

                    if (bankColumn != null)
                    {
                        var bankCell = portfolioSheet.Range($"{bankColumn}{i + 1}");
                        record.Bank = bankCell.Value2 as string;
                    }
                    allCommodity.Add(record);
                }

                return allCommodity;
            }

            int AddCommodityToList(Worksheet commoditySheet, List<CommodityKey> allCommodity, int companyIdCommodityColumnToIndex)
            {
                // Records with the same code, company and bank are reduced to one, and the result
                // is sorted by code.
                var rowsToAdd = allCommodity
                    .NoNulls()
                    .GroupBy(c => new
                    {
                        c.Code,
                        c.CompanyName,
                        c.Bank
                    })
                    .Select(c => c.FirstOrDefault())
                    .OrderBy(c => c.Code)
                    .ToList();

                var currentRowIndex = commodityFirstRow - 1;
                foreach (var commodity in rowsToAdd)
                {
                    commoditySheet.Cells[currentRowIndex + 1, commodityNameColumnIndex + 1].Value = commodity.Code;
                    if (!companyIdColumn.IsNone() && commodity.CompanyName != null)
                    {
                        commoditySheet.Cells[currentRowIndex + 1, companyIdCommodityColumnToIndex + 1].Value = commodity.CompanyName;
                    }

                    if (commodity.Bank != null)
                    {
                        // The bank name is always written to column B of the commodity sheet.
                        var cell = commoditySheet.Range($"B{currentRowIndex + 1}");
                        cell.Value2 = commodity.Bank;
                    }

                    currentRowIndex++;
                }

                return currentRowIndex;
            }

            void DraggingFormulas(Worksheet commoditySheet, int currentRowIndex)
            {
                // The formula template is the row just above the first commodity row. AutoFill
                // extends it down to currentRowIndex; for example, commodityFirstRow 5 with 3
                // items fills rows 4 to 7.
                var sourceFormulas = commoditySheet.Range(
                    $"{formulaColumnFrom}{commodityFirstRow - 1}:{formulaColumnTo}{commodityFirstRow - 1}");

                if (sourceFormulas == null)
                {
                    MessageBox.Show(RS.FormulasSourceRange_Error);
                    return;
                }

                var destinationFormulas = commoditySheet.Range(
                    $"{formulaColumnFrom}{commodityFirstRow - 1}:{formulaColumnTo}{currentRowIndex}");
                if (destinationFormulas == null)
                {
                    MessageBox.Show(RS.FormulasDestinationRange_Error);
                    return;
                }

                sourceFormulas.AutoFill(destinationFormulas, XlAutoFillType.xlFillDefault);

                // Only the commodity sheet is recalculated, because the outer scope keeps
                // automatic calculation off.
                commoditySheet.Calculate();
            }
        }

        private static string GetBankColumn(Worksheet portfolioSheet)
        {
            var column = portfolioSheet.GetColumnByDefinedName("BankName");
            // When the lookup returns the name unchanged, it is taken to mean there is no BankName
            // column, and null is returned.
            return column == "BankName" ? null : column;
        }

        #region Стрессовые сценарии

        public static void CalcStressScenarios(string portfolioSheetName, int portfolioFirstRow,
            string positionColumn, string pfiMarkColumn, string instrumentTypeColumn, string durationColumn,
            string convexityColumn, string currencyColumn, string scenariosSheetName, int scenariosFirstRow,
            string gBondGrowthColumn, string cBondGrowthColumn, string currencyFallColumn, string indexFallColumn,
            string instrumentTypesRange, string pfiInstrumentTypesRange,
            object gBondTypes, object cBondTypes, object shareTypes, object moneyTypes, int totalRow)
        {
            using (var app = GetExcel())
            {
                // Screen updating is off while the models are read and the results are written.
                using (new ExcelScreenUpdateDisabler(() => app))
                {
                    var portfolio = app.Worksheets[portfolioSheetName] as Worksheet;
                    var scenarios = app.Worksheets[scenariosSheetName] as Worksheet;

                    // These header ranges list the instrument types. Their columns receive the
                    // revaluation results for each scenario row.
                    Range instrRange = scenarios.GetRange(instrumentTypesRange);
                    Range pfiInstrRange = scenarios.GetRange(pfiInstrumentTypesRange);
                    var instrTypes = instrRange.Parse<string[]>(null);
                    var pfiInstrTypes = pfiInstrRange.Parse<string[]>(null);

                    // Columns are paired with PortfolioModel properties in the order reflection
                    // returns them, so this list must follow that property order.
                    var portfolioModel = ColumnsToModel<PortfolioModel>(new string[]
                    {
                        positionColumn,
                        pfiMarkColumn,
                        instrumentTypeColumn,
                        durationColumn,
                        convexityColumn,
                        currencyColumn
                    }, portfolio, portfolioFirstRow);

                    var scenarioModel = ColumnsToModel<ScenarioModel>(new string[]
                    {
                        gBondGrowthColumn,
                        cBondGrowthColumn,
                        currencyFallColumn,
                        indexFallColumn
                    }, scenarios, scenariosFirstRow);

                    // The four type lists tell the calculator which instrument types count as
                    // government bonds, corporate bonds, shares and money.
                    StressCalculator calc = new StressCalculator(
                        gBondTypes.Parse<string[]>(null),
                        cBondTypes.Parse<string[]>(null),
                        shareTypes.Parse<string[]>(null),
                        moneyTypes.Parse<string[]>(null));

                    var calcResult = calc.CalcStressScenario(scenarioModel, portfolioModel, instrTypes, pfiInstrTypes);
                    // Writes per-type revaluations under the instrument header, then the PFI
                    // revaluations under the PFI header, one row per scenario.
                    calcResult.Scenario.SetCalcResult(instrTypes, instrRange, scenariosFirstRow,
                        scenarioModel.Count(), scenario => scenario.Revaluation);
                    calcResult.Scenario.SetCalcResult(pfiInstrTypes, pfiInstrRange, scenariosFirstRow,
                        scenarioModel.Count(), scenario => scenario.PfiRevaluation);

                    // Offsetting by totalRow − header row moves the header range down to the
                    // totals row, where one total per column is written.
                    instrRange.Offset(totalRow - instrRange.Row).Value = calcResult.Totals.Select(v => v.Value).ToArray();
                }
            }
        }

        private static IEnumerable<T> ColumnsToModel<T>(this IEnumerable<string> columns, Worksheet sheet, int firstRow) where T : new()
        {
            // Each source column is zipped with a property of T. The 1-based column number goes
            // into the attribute that ToModel uses for mapping.
            var columnsAttr = columns.Zip(typeof(T).GetProperties(),
                (col, prop) =>
                {
                    ConvertColumnNameToIndex(sheet, sheet.GetColumnByDefinedName(col), col, out var column);
                    return new ExcelColumnAttribute(column + 1, prop.Name) { RealNumber = column + 1, Property = prop };
                });
            // Data rows run from firstRow to the row before the first empty cell in column A. The
            // range is as wide as the right-most mapped column.
            var maxLine = SupportExcel.GetFirstEmptyRow(sheet.Cells[firstRow, 1]).Row - 1;
            return sheet.Range(sheet.Cells[firstRow, 1], sheet.Cells[maxLine, columnsAttr.Max(v => v.RealNumber)])
                .ToModel<T>(columnsAttr.ToArray());
        }

        private static void SetCalcResult(this IEnumerable<ScenarioModel> scenario, 
            IEnumerable<string> instrTypes, Range instrRange, int firstRow, int rowsCount,
            Func<ScenarioModel, Dictionary<string, double>> revaluation)
        {
            // Builds at run time a type with one double property per instrument type, so each
            // scenario becomes a row of values in header order.
            Type revalModel = TypeFactory.CreateType<BaseRevaluationModel>(instrTypes.Select(v => (v, typeof(double))));
            var revalProps = revalModel.GetPropertiesDict();
            var revalModels = scenario.Select(v =>
            {
                var row = Activator.CreateInstance(revalModel);
                // A type missing from a scenario's revaluation dictionary is given its default
                // value through GetValueOrDefault.
                instrTypes.ForEach(t => row.SetPropertyValue(t, revaluation(v).GetValueOrDefault(t), revalProps));
                return row as BaseRevaluationModel;
            });

            // The header range is moved to firstRow and resized to rowsCount rows, and then all
            // scenario rows are written in one assignment.
            instrRange.Offset(firstRow - instrRange.Row).Resize(rowsCount).Value = revalModels.GetValuesArray();
        }

        #endregion

        #region Вспомогательные функции

        private static OptionValuesFieldsEx GetOptionValues(string id, DateTime date)
        {
            // Blocks on the asynchronous service call. ValueOrNull logs failures and yields null,
            // which the caller treats as no data.
            var optionValues = Task.Run(async () => await _riskApi.OptionValuesAsync(new OptionValuesRequestEx { id = id, date = date }))
                .Result.ValueOrNull(Logger, "GetOptionValues");

            if (optionValues is null)
            {
                Logger.Warn($"Нет данных по опциону '{id}' на дату '{date}'");
                return null;
            }
            return optionValues;
        }

        /// <summary>
        /// Scans upward from a zero-based row to row 0 across size columns starting at column. It
        /// returns the zero-based row of the first checked cell holding a non-null value that is
        /// not an empty string, or -1 when none is found or an exception occurs.
        /// </summary>
        private static int GetLastFilledRow(Worksheet sheet, int row, int column, int size)
        {
            if (size < 1)
                throw new ArgumentOutOfRangeException(nameof(size));

            try
            {
                for (int lastUsedRow = row; lastUsedRow >= 0; lastUsedRow--)
                {
                    Range destinationRange = sheet.Range(sheet.Cells[lastUsedRow + 1, column + 1],
                        sheet.Cells[lastUsedRow + 1, column + size]);
                    // A one-column check gives a scalar Value2, so the null, string and default
                    // cases handle it. A wider range gives an object[,].
                    switch (destinationRange.Value2)
                    {
                        case object[,] values:
                            for (var c = values.GetLowerBound(1); c < values.GetUpperBound(1); c++)
                            {
                                var value = values[values.GetLowerBound(0), c];
                                if (value == null)
                                    continue;
                                if (!(value is string linkFormula) || !string.IsNullOrEmpty(linkFormula))
                                {
                                    return destinationRange.Row - 1;
                                }
                            }
                            break;
                        case null: break;
                        case string text:
                            if (!string.IsNullOrEmpty(text))
                            {
                                return destinationRange.Row - 1;
                            }

                            break;
                        default:
                            return destinationRange.Row - 1;
                    }
                }

                return -1;
            }
            catch (Exception ex)
            {
                Logger.DebugException("Последняя строка c данными не обнаружена", ex);
                return -1;
            }
        }

        private static PfiParamsResponse GetPfiParams(string isin, DateTime calcDate, string moexPriceType = null)
        {
            // Returns null before calling the service when connection settings are missing or the
            // code is empty.
            if (!EfirAddin.Session.IsConnectionSettingsAvailable() || string.IsNullOrEmpty(isin))
                return null;

            var req = new PfiParamsRequestEx {isin = isin, date = calcDate, moexPriceType = moexPriceType};
            var pfiParams = Task.Run(() => _riskApi.PfiParamsAsync(req)).Result.ValueOrNull(Logger, "GetPfiParams");
            // An error text in the response is logged and the response is dropped, so callers see
            // null just as for a missing response.
            if(pfiParams != null && !pfiParams.Error.IsNone())
            {
                Logger.Error($"Ошибка при получении параметров ПФИ '{isin}': {pfiParams.Error}");
                return null;
            }
            return pfiParams;
        }

        /// <summary>
        /// Returns false when the response is missing or carries an error. Otherwise a numeric
        /// HasRiskValue takes priority, with the HasRisk flag mapped to 1 or 0 as a fallback.
        /// </summary>
        private static bool TryCheckRiskAvailability(string isin, DateTime dt, string riskType, string edition, out int hasRisk)
        {
            hasRisk = 0;
            var instrHasRiskResponse =
                Task.Run(() => _instrumentHasRiskProvider.GetInstrumentHasRiskAsync(new InstrumentHasRiskRequest
                { isin = isin, date = dt, riskType = riskType, edition = edition })).Result;

            if (instrHasRiskResponse == null || !string.IsNullOrEmpty(instrHasRiskResponse.Error))
            {
                return false;
            }
            if (instrHasRiskResponse.HasRiskValue.HasValue)
                hasRisk = instrHasRiskResponse.HasRiskValue.Value;
            else
                hasRisk = instrHasRiskResponse.HasRisk ? 1 : 0;

            return true;
        }

        private static PositionsPair CalcPositions(double? contracts, double? price, double currencyDimension, PfiParamsResponse pfiParams)
        {
            var dt = ExpirationDate(pfiParams.ExpirationDate);
            // An expiry that cannot be parsed (DateTime.MinValue) becomes null rather than an
            // actual date.
            DateTime? expirationDate = dt == DateTime.MinValue ? (DateTime?)null : dt;

            // A swap without a price is computed with price 0. Any other missing contracts or
            // price gives an empty pair.
            if (pfiParams.Type() == Models.Derivatives.DerivativeType.Swap && price is null)
                price = 0;
            if (contracts is null || price is null)
                return new PositionsPair();

            return pfiParams
                .FromParams()
                .CalculatePositionsPair(contracts.Value, price.Value, 
                                        currencyDimension, expirationDate);
        }

        private static DateTime ExpirationDate(string dateString)
        {
            // DateTime.MinValue marks an unparseable date. Callers compare against it or treat it
            // as long expired.
            if (dateString.TryParseDate(out DateTime? date))
                return date.Value;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Blanks both link formulas on the derivative row and deletes the entire portfolio rows
        /// they pointed to, if any.
        /// </summary>
        private static void ClearOldPositions(Range link1Range, Range link2Range, Range prevLink1Reference, Range prevLink2Reference)
        {
            link1Range.Formula = "";
            link2Range.Formula = "";
            prevLink1Reference?.EntireRow?.Delete();
            prevLink2Reference?.EntireRow?.Delete();
        }

        private static int PutResultAndLink(int currentRow, Range derivativesLinkRange,
            Range prevLinkReference, Worksheet portfolioSheet, int columnId,
            int markColumn, object fillColor, string commentFormat,
            object resultData, string isin, string backLinkAddress)
        {
            if (prevLinkReference == null)
            {
                // Looks for a free three-cell row starting one row below currentRow.
                var emptyRow = SupportExcel.GetFirstEmptyRow(portfolioSheet.Cells[currentRow + 1, columnId + 1], 3);
                if (emptyRow != null)
                {
                    // The 1-based row number becomes the next zero-based start, so the next search
                    // begins just below the row written here.
                    currentRow = emptyRow.Row;
                    emptyRow.Value2 = resultData;
                    var emptyCell = emptyRow.Cells[1, 1];
                    var portfolioCellAddress = emptyCell.AddressLocal();

                    if (!string.IsNullOrEmpty(portfolioCellAddress))
                        derivativesLinkRange.Formula = $"='{portfolioSheet.Name}'!{portfolioCellAddress}";

                    if (fillColor != null)
                    {
                        var interior = emptyRow.Interior;
                        interior.Pattern = XlPattern.xlPatternSolid;
                        interior.Color = fillColor;
                    }

                    if (!string.IsNullOrEmpty(commentFormat))
                    {
                        emptyCell.ClearComments();
                        emptyCell.AddComment();
                        // The note on the code cell is replaced with commentFormat filled in with
                        // the derivative code.
                        emptyCell.Comment.Text(string.Format(commentFormat, isin));
                    }

                    if (markColumn >= 0)
                    {
                        portfolioSheet.Cells[emptyRow.Row, markColumn + 1].Formula = backLinkAddress;
                    }
                }
                else
                {
                    // With no free row, nothing is written and the link cell keeps its old
                    // content.
                    Logger.Warn(
                        $"Не осталось места для позиций на странице '{portfolioSheet.Name}'");
                }
            }
            else
            {
                // An already linked row is updated in place: the three cells starting at the
                // referenced cell are overwritten.
                var cellRange = portfolioSheet.Range(portfolioSheet.Cells[prevLinkReference.Row, prevLinkReference.Column],
                    portfolioSheet.Cells[prevLinkReference.Row, prevLinkReference.Column + 2]);
                cellRange.Value2 = resultData;
                if (fillColor != null)
                {
                    var interior = cellRange.Interior;
                    interior.Pattern = XlPattern.xlPatternSolid;
                    interior.Color = fillColor;
                }

                if (!string.IsNullOrEmpty(commentFormat))
                {
                    var r = prevLinkReference;
                    r.ClearComments();
                    r.AddComment();
                    r.Comment.Text(string.Format(commentFormat, isin));
                }

                if (markColumn >= 0)
                {
                    portfolioSheet.Cells[cellRange.Row, markColumn + 1].Formula = backLinkAddress;
                }
            }
            return currentRow;
        }

        #region Проверки и конвертации параметров

        private static bool ConvertColumnNameToIndex(Worksheet sheet, string colName, string paramName, 
            out int colIndex)
        {
            colIndex = -1;
            // Probes row 1 of the given column to get its zero-based index, for example "C" gives
            // 2. An unresolvable name is logged and shown as an error.
            var rg2 = sheet.Range($"{colName}1");
            if (rg2 != null)
            {
                colIndex = rg2.Column - 1;
                return true;
            }

            var msg = string.Format(RS.IncorrectParameterFormat_Error, paramName, colName);
            Logger.Error(msg);
            MessageBox.ShowError(msg, RS.CompRoot_Error);
            return false;
        }

        internal static bool TryGetColumnNumber(Worksheet ws, string colName, out int colNumber, string paramName)
        {
            // Resolves a defined name first. An address that Excel rejects throws, which is
            // reported to the user and returns column 0 with false.
            colName = ws.GetColumnByDefinedName(colName);
            try
            {
                colNumber = ws.Range($"{colName}1").Column - 1;
                return true;
            }
            catch (Exception)
            {
                colNumber = 0;
                MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, paramName, colName));
                return false;
            }
        }

        /// <summary>
        /// True only for 0.0, −0.0 and subnormal magnitudes, because the comparison uses
        /// double.Epsilon.
        /// </summary>
        private static bool IsZero(this double value) => Math.Abs(value - 0.0) < double.Epsilon;
        #endregion
        #endregion
    }
}
