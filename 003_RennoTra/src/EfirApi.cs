/*
 * Exposes a COM class that Excel macros of the 511 template call to reach the add-in. Almost every
 * public method first records a telemetry entry for itself with Telemetry.AddCOMRecord, then
 * forwards its arguments unchanged to a helper and returns that helper's result. The helpers are
 * Support511, SupportExcel, CftLoader, ApiForms, EfirCommandMenu and ElrolorApiSupport. A static
 * Warnings list is shared by all instances: StartBulkCalculation empties it and
 * FinishBulkCalculation shows each entry, so a batch runs between those two calls.
 * LoadMarketRiskDataEx reads the active workbook's name and liquidity setting on the calling
 * thread, marks custom instruments, and then blocks while MarketRiskDataLoader fills the cache on
 * the thread pool. The private warm-up methods at the end resolve DataHub providers from Container
 * and send requests for one ISIN, several of them started without waiting for the answer, and each
 * pass is counted in a static counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper.Execution;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using static RennoTra.EfirAddin;
using RennoTra.ElrolorApiSupport;
using RennoTra.EfirFunctions;
using RennoTra.Helpers;
using RennoTra.Providers;
using RennoTra.SystemEx;
using RennoTra.UI;
using NetOffice.ExcelApi;
using NetOffice.OfficeApi;
using RennoTra.ElrolorFunctions;

namespace RennoTra
{
    /// <summary>
    /// Программный интерфейс для работы с советником
    /// </summary>
    [ComVisible(true)]
    [Guid("9860a307-1a74-11ea-88a1-186024a4f1ba")]
    [ClassInterface(ClassInterfaceType.None)]
    [Description("COM-класс для использования в макросах Excel в 511 шаблоне")]
    public class EfirApi : BaseComApi, IEfirApi
    {
        /// <summary>
        /// Resolved once per instance from Container when the COM object is created; only
        /// GetAddinVersion reads it.
        /// </summary>
        private readonly IEfirAddin _addin = Container.Resolve<IEfirAddin>();
                
        /// <summary>
        /// Returns option data for one option identifier on a calculation date. The whole lookup is
        /// done by Support511.OptionValues, and the object return type lets a macro receive
        /// whatever value or array that helper produces as a Variant.
        /// </summary>
        [Description("Загружает из EFIR данные по одному опциону на определённую дату")]
        public object OptionValues(
            [Description("Идентификатор опциона")]
            string id,
            [Description("Дата, на которую осуществляется расчет")]
            DateTime date)
        {
            // Passing the current MethodBase makes the telemetry entry name the COM method the
            // macro actually called. The same call opens nearly every public member below, always
            // with TemplatesTelemetry as the second argument.
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return Support511.OptionValues(id, date);
        }

        /// <summary>
        /// Internal, so it is visible inside the assembly but is not part of the COM surface, which
        /// with ClassInterfaceType.None is formed by the IEfirApi members.
        /// </summary>
        internal const string DefaultStep = "1DO";

        /// <summary>
        /// Экземпляр класса для работы с методами DataHub
        /// </summary>
        private IRiskApi _riskApi;

        /// <summary>
        /// Экземпляр класса для работы с методами DataHub - наличие риска по ISIN
        /// </summary>
        private IInstrumentHasRiskProvider _instrumentHasRiskProvider;
        
        /// <summary>
        /// Экземпляр класса для работы с методами DataHub - данные риск-групп
        /// </summary>
        private IRiskGroupParamsProvider _riskGroupParamsProvider;

        /// <summary>
        /// Экземпляр класса для работы с методами DataHub - номинальная валюта
        /// </summary>
        private INominalCurrencyProvider _nominalCurrencyProvider;
        
        /// <summary>
        /// Экземпляр класса для работы с методами DataHub - доходность
        /// </summary>
        private IElrolorYieldsProvider _yieldsProvider;

        /// <summary>
        /// Экземпляр класса для работы с методами DataHub - Купонная доходность облигации к погашению (YTM)
        /// </summary>
        private ICouponYieldProvider _couponYieldProvider;

        /// <summary>
        /// Счетчик количества загрузок данных для расчета рыночного риска
        /// </summary>
        private static int _marketDataLoadCount;

        /// <summary>
        /// Entry point with the same parameters as ResolvePfiPositions2 except moexPriceType. It
        /// records telemetry itself and forwards everything, so moexPriceType takes its default of
        /// null. cellFrom is optional only on this entry point; when a macro omits it, null is
        /// forwarded.
        /// </summary>
        [Description("Транслирует позиции ПФИ в позиции базовых инструментов и валют")]
        public void ResolvePfiPositions(
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel, на которой расположены позиции ПФИ")]
            string sheetFrom,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Адрес ячейки, начиная с которой расположены позиции ПФИ")]
            string cellFrom,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel, на которую нужно располагать результы работы процедуры")]
            string sheetTo,
            [Description("Адрес ячейки")] string cellTo,
            [Description("Дата расчетов")] DateTime calculationDate,
            [Description("Размерность - рубли (1) или тысячи рублей (1000)")]
            double currencyDimension,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Название столбца для хранения ссылки на позицию по базовому инструменту")]
            string linkColumn1,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Название столбца для хранения ссылки на позицию по валюте")]
            string linkColumn2,
            [Description("Цвет заливки созданных позиций по базовому инструменту и валюту")]
            object fillColor,
            [Description("Строка форматирования для комментария к созданным позициям")]
            string commentFormat,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Название столбца, в котором проставится пометка \"Из ПФИ\"")]
            string markColumn)
        {
            // Recorded here, before forwarding, because ResolvePfiPositions2 skips its own record
            // when called from this method; without this line the call would leave no telemetry
            // entry at all.
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // moexPriceType is not passed, so the callee receives its default value of null.
            ResolvePfiPositions2(
                sheetFrom,
                cellFrom,
                sheetTo,
                cellTo,
                calculationDate,
                currencyDimension,
                linkColumn1,
                linkColumn2,
                fillColor,
                commentFormat,
                markColumn);
        }

        /// <summary>
        /// Same translation as ResolvePfiPositions with an extra moexPriceType, which is forwarded
        /// to Support511.ResolvePfiPositions2 without any check here.
        /// </summary>
        [Description("Транслирует позиции ПФИ в позиции базовых инструментов и валют. " +
                     "Позволяет выбирать тип цены для активов МБ.")]
        public void ResolvePfiPositions2(
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel, на которой расположены позиции ПФИ")]
            string sheetFrom,
            [Description("Адрес ячейки, начиная с которой расположены позиции ПФИ")]
            string cellFrom,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel, на которую нужно располагать результы работы процедуры")]
            string sheetTo,
            [Description("Адрес ячейки")] string cellTo,
            [Description("Дата расчетов")] DateTime calculationDate,
            [Description("Размерность - рубли (1) или тысячи рублей (1000)")]
            double currencyDimension,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Название столбца для хранения ссылки на позицию по базовому инструменту")]
            string linkColumn1,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Название столбца для хранения ссылки на позицию по валюте")]
            string linkColumn2,
            [Description("Цвет заливки созданных позиций по базовому инструменту и валюту")]
            object fillColor,
            [Description("Строка форматирования для комментария к созданным позициям")]
            string commentFormat,
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Название столбца, в котором проставится пометка \"Из ПФИ\"")]
            string markColumn,
            [Description("Тип цены для активов МБ: Market, AvgPrice, Close")]
            string moexPriceType = null)
        {
            // Inspects the call stack so that a call arriving through ResolvePfiPositions yields
            // one telemetry entry, not two.
            var stackTrace = new System.Diagnostics.StackTrace();
            // Frame 0 is this method and frame 1 is its direct caller. With one frame or fewer
            // there is no caller to inspect, and callingFrame stays null.
            var callingFrame = stackTrace.FrameCount > 1 ? stackTrace.GetFrame(1) : null;

            // Trace: when called from ResolvePfiPositions, frame 1's method name is
            // "ResolvePfiPositions", Contains matches, and the record is skipped because the
            // wrapper already wrote one. A caller whose name lacks that text gets a record
            // written. A null frame also skips the record. The match is by substring, so a caller
            // named ResolvePfiPositions2 is skipped as well.
            if (callingFrame != null && !callingFrame.GetMethod().Name.Contains(nameof(ResolvePfiPositions)))
            {
                Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            }

            // All reading of sheets, cells and the price type happens in Support511; this method
            // adds only the telemetry logic above.
            Support511.ResolvePfiPositions2(
                sheetFrom,
                cellFrom,
                sheetTo,
                cellTo,
                calculationDate,
                currencyDimension,
                linkColumn1,
                linkColumn2,
                fillColor,
                commentFormat,
                markColumn,
                moexPriceType);
        }


        /// <summary>
        /// Предупреждения, накопленные во время массовых расчетов
        /// </summary>
        internal static List<string> Warnings { get; } = new List<string>();

        /// <summary>
        /// Computes the capital-load column for portfolio rows from firstRow onward. sheetName can
        /// be omitted by a macro and is then forwarded as null. Resolving null to a sheet, and all
        /// validation, happen in Support511.CalcLoadOnCapital.
        /// </summary>
        [Description("Рассчитывает колонку с нагрузкой на капитал")]
        public void CalcLoadOnCapital(
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel. По умолчанию используется текущая активная страница")]
            string sheetName,
            [Description("Название колонки с позицией (например, \"B\")")]
            string positionColumn,
            [Description("Название колонки с результатами расчетов нагрузки на капитал")]
            string resultColumn,
            [Description("Название колонки с пометками позиций из ПФИ")]
            string pfiMarkColumn,
            [Description("Номер строки (от 1), начиная с которой будет производиться расчет")]
            int firstRow,
            [Description("Ссылка на ячейку с размером Рыночного Риска (например, \"'Сводный отчет'!G19\").")]
            string marketRiskCellName,
            [Description("True - показывать выполнение процесса в статус-баре")]
            bool showProgress)
        {
            // Recorded before the work starts, so a calculation that later throws is still
            // counted.
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            Support511.CalcLoadOnCapital(
                sheetName,
                positionColumn,
                resultColumn,
                pfiMarkColumn,
                firstRow,
                marketRiskCellName,
                showProgress);
        }

        /// <summary>
        /// Variant of CalcLoadOnCapital for derivative rows whose size is found through linked
        /// base-instrument positions. basePositionLinks arrives from the macro as an untyped object
        /// and is passed on without conversion, as is basePositionOffset.
        /// </summary>
        [Description("Рассчитывает колонку с нагрузкой на капитал по ПФИ")]
        public void CalcComplexLoadOnCapital(
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel. По умолчанию используется текущая активная страница")]
            string sheetName,
            [Description("Массив с названиями колонок - ссылками на позиции базовых инструментов")]
            object basePositionLinks,
            [Description("Смещение между ячейкой, на которую ссылается линк, и ячейкой с размером позиции")]
            int basePositionOffset,
            [Description("Название колонки с результатами расчетов нагрузки на капитал")]
            string resultColumn,
            [Description("Номер строки (от 1), начиная с которой будет производиться расчет")]
            int firstRow,
            [Description("Ссылка на ячейку с размером Рыночного Риска (например, \"'Сводный отчет'!G19\")")]
            string marketRiskCellName,
            [Description("True - показывать выполнение процесса в статус-баре")]
            bool showProgress)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            Support511.CalcComplexLoadOnCapital(
                sheetName,
                basePositionLinks,
                basePositionOffset,
                resultColumn,
                firstRow,
                marketRiskCellName,
                showProgress);
        }

        /// <summary>
        /// Takes no sheet name, so it works on the current sheet. The code column and both link
        /// column names are forwarded as given; how selected and linked rows are removed is decided
        /// by Support511.DeletePfi.
        /// </summary>
        [Description("Удаляет выбранные позиции ПФИ на текущей странице Excel")]
        public void DeletePfi(
            [Description("Название столбца с коротким кодом ПФИ")]
            string pfiCodeColumn,
            [Description("Название столбца для хранения ссылки на позицию по базовому инструменту")]
            string linkColumn1,
            [Description("Название столбца для хранения ссылки на позицию по валюте")]
            string linkColumn2)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            Support511.DeletePfi(pfiCodeColumn, linkColumn1, linkColumn2);
        }

        /// <summary>
        /// firstRow and the two column names are forwarded unchanged, with sheetName arriving as
        /// null when the macro omits it.
        /// </summary>
        [Description("Подчищает 'мусорные' записи из Состава портфеля")]
        public void CleanupPortfolio(
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel. По умолчанию используется текущая активная страница")]
            string sheetName,
            [Description("Название колонки с позицией (например, \"B\")")]
            string positionColumn,
            [Description("Название колонки с пометками позиций из ПФИ")]
            string pfiMarkColumn,
            [Description("Номер строки (от 1), начиная с которой будет производиться расчет")]
            int firstRow)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            Support511.CleanupPortfolio(
                sheetName,
                positionColumn,
                pfiMarkColumn,
                firstRow);
        }

        /// <summary>
        /// Takes twenty-one settings describing the portfolio and stress-test sheets and passes
        /// them in the same order to Support511.CalcStressScenarios. The four type lists are object
        /// parameters, which accept whatever array a macro passes. Nothing here checks that row
        /// numbers are positive or that the named columns exist.
        /// </summary>
        [Description("Рассчитывает сценарии стресс-тестирования")]
        public void CalcStressScenarios(
            [Description("Имя листа с портфелем, например, \"Состав портфеля\"")]
            string portfolioSheetName,
            [Description("Номер первой строки (от 1) с данными состава портфеля (обычно 4)")]
            int portfolioFirstRow,
            [Description("Название колонки с позицией (например, \"B\" или \"PositionAmount\")")]
            string positionColumn,
            [Description("Название колонки с признаком ПФИ (например, \"BK\" или \"Pfi\")")]
            string pfiMarkColumn,
            [Description("Название колонки с типом инструмента (например, \"S\" или \"InstrumentType\")")]
            string instrumentTypeColumn,
            [Description("Название колонки с дюрацией (например, \"Q\" или \"Duration\")")]
            string durationColumn,
            [Description("Название колонки с выпуклостью (например, \"R\" или \"Convexity\")")]
            string convexityColumn,
            [Description("Название колонки с валютой номинала (например, \"V\" или \"NominalCurrency\")")]
            string currencyColumn,
            [Description("Имя листа с данными стресс-теста (например, \"Стресс-тест\")")]
            string scenariosSheetName,
            [Description("Номер первой строки (от 1) с данными на листе стресс-теста (обычно 6)")]
            int scenariosFirstRow,
            [Description("Название колонки Рост доходностей гособлигаций, например, \"C\" или \"StateBondGrowth\"")]
            string gBondGrouthColumn,
            [Description("Название колонки Рост доходностей корпоративных облигаций, например, \"D\" или \"CorpBondGrowth\"")]
            string cBondGrouthColumn,
            [Description("Название колонки Обесценение национальной валюты, например, \"E\" или \"CurrencyFall\"")]
            string currencyFallColumn,
            [Description("Название колонки Падение фондовых индексов, например, \"F\" или \"IndexFall\"")]
            string indexFallColumn,
            [Description("Имя диапазона с типами инструментов, например, 'Стресс-тест'!R3:Y3")]
            string instrumentTypesRange,
            [Description("Имя диапазона с типами ПФИ, например, 'Стресс-тест'!AD3:AM3")]
            string pfiInstrumentTypesRange,
            [Description("Массив с типами гособлигаций (Государственные облигации, Государственные еврооблигации и т.д.)")]
            object gBondTypes,
            [Description("Массив с типами корпоративных облигаций (Корпоративные облигации, Корпоративные еврооблигации)")]
            object cBondTypes,
            [Description("Массив с типами акций (Акция Обыкновенная, Акция Привилегированная, Фондовый индекс)")]
            object shareTypes,
            [Description("Массив с типами денежных инструментов (Поставка денежных средств)")]
            object moneyTypes,
            [Description("Номер строки (от 1) с итогами (обычно 4)")]
            int totalRow)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // Argument order must match the callee's parameter list exactly. Most values are
            // strings, so swapping two column names would still compile and run, but against the
            // wrong columns.
            Support511.CalcStressScenarios(portfolioSheetName,
                portfolioFirstRow,
                positionColumn,
                pfiMarkColumn,
                instrumentTypeColumn,
                durationColumn,
                convexityColumn,
                currencyColumn,
                scenariosSheetName,
                scenariosFirstRow,
                gBondGrouthColumn,
                cBondGrouthColumn,
                currencyFallColumn,
                indexFallColumn,
                instrumentTypesRange,
                pfiInstrumentTypesRange,
                gBondTypes,
                cBondTypes,
                shareTypes,
                moneyTypes,
                totalRow);
        }

        /// <summary>
        /// Unlike most members, this one delegates to CftLoader rather than Support511. The two
        /// trailing flags control whether unknown instruments are appended and whether messages are
        /// shown.
        /// </summary>
        [Description("Импорт портфеля из файлов ЦФТ")]
        public void LoadCftFiles(
            [Description("Имя страницы \"Состав портфеля\"")] string portfolioSheetName,
            [Description("Номер первой строки с данными в составе портфеля. Обычно равно 4.")] int portfolioFirstRow,
            [Description("Имя страницы \"Биржевые ПФИ\"")] string pfiSheetName,
            [Description("Номер первой строки с данными в портфеле ПФИ. Обычно равно 5.")] int pfiFirstRow,
            [Description("Адрес ячейки с датой на страницах файлов ЦФТ. Обычно равно \"B2\".")] string dateCell,
            [Description("Формат ячейки с датой")] string dateFormat,
            [Description("Формат даты в колонке \"Дата экспирации\"")]
            string expirationFormat,
            [Description("Адрес ячейки с датой расчетов на Сводном отчете.")] string outDateAddress,
            [Description("True - put all unknown instruments at the end of the tables")] bool putUnknownInstruments,
            [Description("True - показывать сообщения пользователю")] bool showMessages)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            CftLoader.LoadCftFiles(portfolioSheetName, portfolioFirstRow,
                pfiSheetName, pfiFirstRow, dateCell, dateFormat, expirationFormat,
                outDateAddress, putUnknownInstruments, showMessages);
        }

        /// <summary>
        /// Returns the count produced by Support511.CloneOprBlocks unchanged, so a macro can tell
        /// whether any block was added; zero means none were created.
        /// </summary>
        [Description("Клонирует недостающие блоки ОПР, возвращает количество созданных блоков ОПР")]
        public int CloneOprBlocks(
            [Description("Диапазон ячеек с валютами на листе Сводный отчет")] string reportCurrenciesRange,
            [Description("Номер строки с ОПР на Сводном отчете")] int reportOprRow,
            [Description("Имя листа \"Состав портфеля\"")] string portfolioSheetName,
            [Description("Название колонки с валютой номинала на Составе портфеля")]
            string nominalCurrencyColumn,
            [Description("Номер первой строки с данными в составе портфеля")] int portfolioFirstRow,
            [Description("Имя листа \"ОПР\"")] string oprSheetName,
            [Description("Название колонки с валютой на листе ОПР")] string oprCurrencyColumn,
            [Description("Название колонки с значением ОПР на листе ОПР")] string oprValueColumn,
            [Description("Имя листа \"ОПР шаблон\"")] string oprTemplateSheetName,
            [Description("Номер первой строки копируемого блока с шаблона ОПР")] int oprTemplateFirstRow,
            [Description("Номер последней строки копируемого блока с шаблона ОПР")] int oprTemplateLastRow)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return Support511.CloneOprBlocks(
                reportCurrenciesRange,
                reportOprRow,
                portfolioSheetName,
                nominalCurrencyColumn,
                portfolioFirstRow,
                oprSheetName,
                oprCurrencyColumn,
                oprValueColumn,
                oprTemplateSheetName,
                oprTemplateFirstRow,
                oprTemplateLastRow);
        }

        /// <summary>
        /// The last two parameters are optional C# defaults of null. A macro that omits them
        /// forwards nulls, leaving any company-identifier handling to Support511.FillCommodityList.
        /// </summary>
        [Description("Заполняет таблицу товаров для расчета Общего Товарного Риска")]
        public void FillCommodityList(
            [Description("Имя листа \"Состав портфеля\"")] string portfolioSheetName,
            [Description("Номер первой строки с данными в составе портфеля (обычно равно 4)")] int portfolioFirstRow,
            [Description("Название столбца с названием инструмента")] string instrumentNameColumn,
            [Description("Название столбца с позицией инструмента")] string positionColumn,
            [Description("Название столбца с флагом \"товарный риск\"")] string commodityRiskColumn,
            [Description("Имя листа \"ОТР\"")] string commoditySheetName,
            [Description("Номер первой строки под данные на листе ОТР")] int commodityFirstRow,
            [Description("Название столбца с именами товаров")] string commodityNameColumn,
            [Description("Первый столбец с формулами")] string formulaColumnFrom,
            [Description("Последний столбец с формулами")] string formulaColumnTo,
            [Description("Название столбца с идентификатором компании")] string companyIdColumn = null,
            [Description("Название столбца с идентификатором компании на листе с товарами")] string companyIdCommodityColumn = null
            )
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            Support511.FillCommodityList(
                portfolioSheetName,
                portfolioFirstRow,
                instrumentNameColumn,
                positionColumn,
                commodityRiskColumn,
                commoditySheetName,
                commodityFirstRow,
                commodityNameColumn,
                formulaColumnFrom,
                formulaColumnTo,
                companyIdColumn,
                companyIdCommodityColumn);
        }

        /// <summary>
        /// Returns the risk type code from Support511.GetGammaVegaRiskType unchanged. calcDate is
        /// untyped and may be omitted as null, with its interpretation left to the callee. edition
        /// becomes "511-П" when omitted.
        /// </summary>
        [Description("Возвращает тип рыночного риска, применимого к инструменту: " +
                     "1 - валютный, 2 - процентный, 3 - фондовый, 4 - товарный")]
        public int GetGammaVegaRiskType(
            [Description("Код инструмента (ISIN, РегНомер, FintoolId)")] string isin,
            [Description("Дата расчета")] object calcDate = null,
            [Description("Редакция положения о расчете рыночного риска, например, \"4969-У\"")] string edition = "511-П")
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return Support511.GetGammaVegaRiskType(isin, calcDate, edition);
        }

        /// <summary>
        /// Loads the custom instrument reference from a workbook. When workbook is omitted, null is
        /// passed on to CastToWorkbook.
        /// </summary>
        [Description("Инициализирует справочник пользовательских инструментов")]
        public void LoadCustomInstruments(
            [Description("Книга Excel с пользовательскими инструментами")] object workbook = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // The using block disposes the Excel wrapper once the load returns, including when it
            // throws.
            using (var app = ExcelAppExtensions.GetExcel())
            {
                CustomInstrumentsProvider.LoadCustomInstruments(app.CastToWorkbook(workbook));
            }
        }

        /// <summary>
        /// Returns the base asset code of an exchange derivative as produced by
        /// Support511.GetBaseAssetCode; calcDate may be omitted and is then null.
        /// </summary>
        [Description("Возвращает код базового актива для биржевого ПФИ")]
        public string GetBaseAssetCode(
            [Description("Код ПФИ")]
            string pfiCode,
            [Description("Дата расчета")]
            object calcDate = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return Support511.GetBaseAssetCode(pfiCode, calcDate);
        }

        /// <summary>
        /// Shows the calendar field settings form through ApiForms.ShowCalendarFields. fields is
        /// passed by reference, so a value changed by the form comes back in the macro's variable.
        /// The form's bool result is returned as is.
        /// </summary>
        [Description("Показывает форму настройки полей календаря событий")]
        public bool ShowTimeTableSettingsForm(
            [Description("Тип инструмента, например, \"Bond\"")]
            string fintoolType,
            [Description("Набор полей через запятую, например, \"ID,NickName,EventType,EventID,TypeOperation,FixDate\"")]
            ref string fields,
            [Description("Типы событий через запятую, например, \"CPN,MTY,CALL,CONV\"")]
            ref string eventTypes,
            [Description("Включая дефолты")]
            ref bool isShowDefault)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ApiForms.ShowCalendarFields(fintoolType, ref fields);
        }

        /// <summary>
        /// Returns the IProgressInterruptResult built by ApiForms. The title, captions and flag
        /// state are optional and forwarded as null when omitted, leaving any fallback text to
        /// ApiForms.
        /// </summary>
        [Description("Показывает окно с сообщением, с возможностью продолжить или остановить обработку данных")]
        public IProgressInterruptResult ShowProgressInterruptMsgBox(
            [Description("Текст сообщения")] string message,
            [Description("Заголовок окна")] string title = null,
            [Description("Состояние флага \"Больше не спрашивать\"")] object dontAskAnymore = null,
            [Description("Название флага \"Больше не спрашивать\"")] string dontAskAnymoreCaption = null,
            [Description("Надпись на кнопке \"Продолжить\"")] string continueCaption = null,
            [Description("Надпись на кнопке \"Остановить\"")] string stopCaption = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ApiForms.ShowProgressInterruptMsgBox(message, title, dontAskAnymore, dontAskAnymoreCaption, continueCaption, stopCaption);
        }

        /// <summary>
        /// Same pattern as ShowProgressInterruptMsgBox, but for a value prompt. valueType is a type
        /// name string and initialValue an untyped object; both are forwarded unchecked.
        /// </summary>
        [Description("Показывает окно с сообщением и полем для ввода значения")]
        public IQueryValueResult ShowQueryValueMsgBox(
            [Description("Текст сообщения")] string message,
            [Description("Заголовок окна")] string title = null,
            [Description("Начальное значение")] object initialValue = null,
            [Description("Тип значения (string, decimal и т.д.)")] string valueType = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ApiForms.ShowQueryValueMsgBox(message, title, initialValue, valueType);
        }

        /// <summary>
        /// Returns object so one member can hand back either a date or the cancel value produced by
        /// ApiForms.ShowCalendar. Both bounds are untyped and may be null.
        /// </summary>
        [Description("Показывает диалог выбора даты. Возвращает дату. Возвращает 0 при отмене выбора.")]
        public object ShowCalendar(
            [Description("Минимальная дата")] object minDate = null,
            [Description("Максимальная дата")] object maxDate = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ApiForms.ShowCalendar(minDate, maxDate);
        }

        /// <summary>
        /// Forwards to SupportExcel.FillFormulas. sheetName is optional and null when omitted; the
        /// other four values must be supplied by the macro.
        /// </summary>
        [Description("Заполняет формулы на листе Excel")]
        public void FillFormulas(
            [Optional]
            [DefaultParameterValue(null)]
            [Description("Имя страницы Excel. По умолчанию используется текущая активная страница")]
            string sheetName,
            [Description("Название ключевой колонки (например, \"A\"). По этой колонке определяется диапазон " +
                         "заполняемых строк")]
            string keyColumn,
            [Description("Первая колонка с формулами")]
            string formulaColumnFrom,
            [Description("Последняя колонка с формулами")]
            string formulaColumnTo,
            [Description("Номер строки (от 1), начиная с которой будет производиться заполнение формул")]
            int firstRow)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            SupportExcel.FillFormulas(
                sheetName,
                keyColumn,
                formulaColumnFrom,
                formulaColumnTo,
                firstRow);
        }

        /// <summary>
        /// fileName defaults to null and codePage to -1. Both are passed to
        /// SupportExcel.SaveCellsToTxt, which decides what these default values mean.
        /// </summary>
        [Description("Сохраняет содержимое диапазона ячеек в текстовый файл")]
        public void SaveCellsToTxt(
            [Description("Название диапазона, например \"'Лист1'!A1:A23\"")] string range,
            [Description("Имя файла. Если не задано - покажется стандартный диалог сохранения")] string fileName = null,
            [Description("Кодовая страница сохраняемого файла. Например, 866 для Cyrillic OEM 866")] int codePage = -1)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            SupportExcel.SaveCellsToTxt(range, fileName, codePage);
        }

        /// <summary>
        /// calcDate.Parse&lt;DateTime?&gt;() converts the untyped macro argument to a nullable date
        /// before EfirCommandMenu.RefreshAll runs; an omitted argument starts as null. The second
        /// argument to RefreshAll is always false from this entry point.
        /// </summary>
        [Description("Обновляет данные в таблицах на всех листах активной книги Excel")]
        public void RefreshAllListObjects([Description("Дата расчета")] object calcDate = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            EfirCommandMenu.RefreshAll(calcDate.Parse<DateTime?>(), false);
        }

        /// <summary>
        /// Unlike FillFormulas, sheetName is required here. The two optional note texts are
        /// forwarded as null when omitted, and all handling is in SupportExcel.FillFormulasEx.
        /// </summary>
        [Description("Заполняет формулы на листе Excel в указанном диапазоне столбцов")]
        public void FillFormulasEx(
            [Description("Имя листа")] string sheetName,
            [Description("Имя столбца с ключом")] string keyColumn,
            [Description("Начальный столбец для заполнения (столбец или имя диапазона, например, \"B\" или \"MarketRisk\")")] string formulaColumnFrom,
            [Description("Конечный столбец для заполнения (столбец или имя диапазона, например, \"B\" или \"MarketRisk\")")] string formulaColumnTo,
            [Description("Номер строки с формулами (от 1)")] int firstFormulaRow,
            [Description("Текст примечания для рассчитанного приближенного значения, которое может отличаться от фактического")]
            string commentForAutoCell = null,
            [Description("Текст примечания для введенного вместо формулы вручную значения")]
            string commentForManualCell = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            SupportExcel.FillFormulasEx(
                sheetName,
                keyColumn,
                formulaColumnFrom,
                formulaColumnTo,
                firstFormulaRow,
                commentForAutoCell,
                commentForManualCell);
        }

        /// <summary>
        /// Takes no arguments; SupportExcel.CopyAsString works from the current Excel selection.
        /// </summary>
        [Description("Копирует текущий выбранный Range в виде одной строки с разделением через запятую")]
        public void CopyAsString()
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            SupportExcel.CopyAsString();
        }

        /// <summary>
        /// Returns the bool from EfirCommandMenu.RefreshCommand for the given worksheet object,
        /// which is passed through without casting.
        /// </summary>
        [Description("Обновляет данные на указанном листе в таблице, связанной с командой")]
        public bool RefreshListObject([Description("Ссылка на лист Excel")] object worksheet)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return EfirCommandMenu.RefreshCommand(worksheet);
        }

        /// <summary>
        /// Returns the result of ElrolorApiSupport.Environment.CompareWithAddinVersion unchanged;
        /// the meaning of its value and the major/minor rule live in that method.
        /// </summary>
        [Description("Сравнивает версию документа с версией надстройки. Учитываются только первые два компонента " +
                     "версии: major и minor version.")]
        public int CompareWithAddinVersion(
            [Description("Строка с номером версии, сохраненном в документе")] string documentVersion)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ElrolorApiSupport.Environment.CompareWithAddinVersion(documentVersion);
        }

        /// <summary>
        /// As a static member it is not reached through the COM interface. Unlike the methods, it
        /// writes no telemetry.
        /// </summary>
        public static bool IsInFunctionWizard => ElrolorApiSupport.Environment.IsInFunctionWizard;

        /// <summary>
        /// Clears the shared Warnings list before telling the environment a bulk run begins, so
        /// warnings from an earlier run are not shown again at the end of this one. No telemetry is
        /// recorded.
        /// </summary>
        [Description("Отмечает, что начинаются массовые рассчеты Efir Add-In")]
        public void StartBulkCalculation()
        {
            Warnings.Clear();
    
            ElrolorApiSupport.Environment.StartBulkCalculation();
        }

        /// <summary>
        /// Ends the bulk run in the environment first, then shows one error box per collected
        /// warning in the order they were added; with ten warnings the user dismisses ten boxes.
        /// The list is left intact here and is emptied only by the next StartBulkCalculation.
        /// </summary>
        [Description("Отмечает, что массовые рассчеты Efir Add-In завершены")]
        public void FinishBulkCalculation()
        {
            ElrolorApiSupport.Environment.FinishBulkCalculation();
            
            foreach (var warning in Warnings)
            {
                MessageBox.ShowError(warning, @"Ошибка");
            }
        }

        /// <summary>
        /// Returns Session.IsConnectionSettingsAvailable() directly and records no telemetry; what
        /// the check covers is decided in Session.
        /// </summary>
        [Description("Проверяет наличие соединения с сервером Efir.DataHub")]
        public bool CheckDataHubConnection()
        {
            return Session.IsConnectionSettingsAvailable();
        }

        [Description("Убирает пробелы и символы табуляции в начале и конце строки")]
        public string TrimString(
            [Description("Исходная строка")] string val)
        {
            // The null-conditional operator returns null for a null argument instead of throwing.
            // String.Trim removes all leading and trailing white-space characters, not only spaces
            // and tabs.
            return val?.Trim();
        }

        /// <summary>
        /// Maps a currency name to its three-letter code through ElrolorApiSupport.Data. calcDate
        /// is optional, so when it is omitted the lookup date is left to that helper.
        /// </summary>
        [Description("Возвращает трехбуквенный код валюты по ее полному имени")]
        public string GetCurrencyCodeByName(
            [Description("Название валюты, согласно ОКВ")] string currencyName,
            [Description("Дата на которую действует эта запись в ОКВ")] object calcDate = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ElrolorApiSupport.Data.GetCurrencyCodeByName(currencyName, calcDate);
        }

        /// <summary>
        /// Same as GetCurrencyCodeByName, but keyed by the numeric ISO 4217 code passed as an int.
        /// </summary>
        [Description("Возвращает трехбуквенный код валюты по коду ISO 4217")]
        public string GetCurrencyCodeIsoCode(
            [Description("Код валюты, согласно ISO 4217")] int isoCode,
            [Description("Дата на которую действует эта запись в ОКВ")] object calcDate = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ElrolorApiSupport.Data.GetCurrencyCodeIsoCode(isoCode, calcDate);
        }

        /// <summary>
        /// Returns the helper's bool for the string and optional date; an omitted date is passed as
        /// null.
        /// </summary>
        [Description("Является ли строка кодом валюты, актуальным на заданную дату")]
        public bool IsCurrencyCode(
            [Description("Проверяемая строка")] string val,
            [Description("Дата на которую действует эта запись в ОКВ")] object calcDate = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ElrolorApiSupport.Data.IsCurrencyCode(val, calcDate);
        }

        /// <summary>
        /// Unlike the currency checks it takes no date, so which date applies is up to
        /// ElrolorApiSupport.Data.
        /// </summary>
        [Description("Проверяет, является ли заданный код - действующим кодом инструмента (ISIN или RegCode)")]
        public bool IsInstrumentCode(
            [Description("Код инструмента")] string code)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ElrolorApiSupport.Data.IsInstrumentCode(code);
        }

        [Description("Возвращает код товара для драгметалла")]
        public string GetPreciousMetalCode(
            [Description("Код инструмента")] string code)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ElrolorApiSupport.Data.GetPreciousMetalCode(code);
        }

        /// <summary>
        /// Delegates directly; the set of codes counted as commodities lives in
        /// ElrolorApiSupport.Data.
        /// </summary>
        [Description("Проверяет, является ли заданный код - товаром (нефть, зерно и пр.)")]
        public bool IsCommodityCode(
            [Description("Код инструмента")] string code)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            return ElrolorApiSupport.Data.IsCommodityCode(code);
        }

        [Description("Возвращает версию надстройки")]
        public string GetAddinVersion()
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // Reads the version from the add-in instance resolved at construction and formats it
            // with GetVersionString.
            return _addin.Version.GetVersionString();
        }

        [Description("Возвращает версию шаблона RennoTra активной книги")]
        public string GetActiveWorkbookVersion()
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // The Excel wrapper is disposed when the block ends, after the property value has been
            // read.
            using (var app = ExcelAppExtensions.GetExcel())
            {
                // Each null-conditional step yields null if there is no active workbook, if it has
                // no EfirTemplatesVersion custom property, or if the property value is null;
                // otherwise the value is converted with ToString.
                return app.GetActiveWorkbook()?.GetCustomProperty("EfirTemplatesVersion")?.Value?.ToString();
            }
        }

        /// <summary>
        /// Loads market-risk inputs for a batch of instruments into the cache and returns the
        /// loader's bool result. Excel state is read on the calling thread before the loader runs
        /// on the thread pool.
        /// </summary>
        [Description("Загружает в кэш данные, необходимые для расчета рыночного риска")]
        public bool LoadMarketRiskDataEx(
            [Description("Массив риск-инструментов")] IRiskInstruments instruments,
            [Description("Дата расчета")] DateTime calcDate,
            [Description("Учитывать оферты")] bool offerEnable,
            [Description("Использовать даты заморозки рейтингов")] bool useFrozenDates,
            [Description("Редакция положения о порядке расчета рыночного риска, например \"4969-У\"")] string edition,
            [Description("Размер порции данных, например, 1000")] int batchSize,
            [Description("Префикс строки состояния")] string statusBarPrefix = null,
            [Description("Редакция положения об обязательных нормативах банков")]
            string bankNormEdition = null,
            [Description("Дата открытия позиции")] object positionOpenDate = null,
            [Description("Источник токена отмены задачи")] object cancellation = null)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // The pattern match both casts and filters. A null argument, any IRiskInstruments that
            // is not a RiskInstruments, or an empty set returns true with no request made.
            if (!(instruments is RiskInstruments risks) || risks.Count == 0)
                return true;
            
            // Read once up front: the workbook name keys the custom-instrument lookup below, and
            // hasLiquidity is handed to the loader.
            var (name, hasLiquidity) = GetActiveWorkbookParams();
            
            foreach (var riskInstrument in risks.Items)
            {
                // Every item is flagged, overwriting any earlier IsCustom value. It becomes true
                // when CustomInstrumentsProvider finds an entry for this ISIN in this workbook,
                // and false otherwise.
                riskInstrument.IsCustom = CustomInstrumentsProvider.GetCustomInstrument(riskInstrument.Isin, name) != null;
            }

            // Resolved from Container on each call, so the loader is whatever instance the
            // container supplies for MarketRiskDataLoader.
            var loader = Container.Resolve<MarketRiskDataLoader>();

            // Task.Run starts the async load on the thread pool, so its awaits do not resume on
            // the calling COM thread. GetAwaiter().GetResult() blocks that thread until the load
            // completes. An exception from the loader is rethrown here as is, not wrapped in an
            // AggregateException.
            return Task.Run(() => loader.LoadMarketRiskDataAsync(risks, calcDate, offerEnable, useFrozenDates, edition, hasLiquidity, statusBarPrefix,
                bankNormEdition, positionOpenDate, cancellation)).GetAwaiter().GetResult();
        }
                
        /// <summary>
        /// Проверяет, требуется ли корректировка на ликвидность: значение имени "Корректировка_на_ликвидность"
        /// в книге Excel не равно "не вычислять"
        /// </summary>
        /// <param name="workbook">Книга Excel</param>
        /// <returns><b>True</b>, если выполняется условие</returns>
        private static bool HasLiquidity(Workbook workbook)
        {
            // Names are matched by ordinal, case-sensitive equality on Name; when several match,
            // the first returned is used.
            var name = workbook.Names().FirstOrDefault(t => t.Name == "Корректировка_на_ликвидность");

            // Every case other than the exact text "не вычислять" yields true: a missing name, a
            // name without a range, a numeric or empty cell (as string gives null), or any other
            // text. Example: a cell holding "не вычислять" gives false; a blank cell gives null !=
            // text, which is true.
            return name?.RefersToRange?.Value2 as string != "не вычислять";
        }

        /// <summary>
        /// Returns the active workbook's name and liquidity flag together. The Excel access is
        /// wrapped in SystemExtensions.ComServerAwaiter, and the Excel wrapper is disposed when the
        /// lambda returns.
        /// </summary>
        private static (string, bool) GetActiveWorkbookParams()
        {
            var result = SystemExtensions.ComServerAwaiter(() =>
            {
                using (var app = ExcelAppExtensions.GetExcel())
                    return (app.ActiveWorkbook.Name, HasLiquidity(app.ActiveWorkbook));
            });

            return result;
        }
        
        /// <summary>
        /// Загружает данные для расчета рыночного риска по одной ISIN в кэш
        /// </summary>
        /// <param name="isin">ISIN</param>
        /// <param name="calcDate">Дата расчетов</param>
        /// <param name="posDates">Массив нот дат открытия позиции</param>
        /// <param name="useFrozenDates">Использовать даты заморозки</param>
        /// <param name="editions">Редакция положения о порядке расчета рыночного риска (4969-У, 561-П)</param>
        /// <param name="positionOpenDate">Дата открытия позиции</param>
        private void LoadMarketRiskDataForIsin(
            string isin,
            DateTime calcDate,
            DateTime?[] posDates,
            bool useFrozenDates,
            Editions editions,
            DateTime? positionOpenDate = null)
        {
            // Funding variants 0 and 1. Each risk-group warm-up below sends one request per entry,
            // so two requests each.
            var fundingFlags = new List<int> {0, 1};

            // Providers are resolved again on every call and stored in the instance fields that
            // the warm-up helpers read, so these assignments must come before any helper call.
            _riskApi = Container.Resolve<IRiskApi>();
            _instrumentHasRiskProvider = Container.Resolve<IInstrumentHasRiskProvider>();
            _riskGroupParamsProvider = Container.Resolve<IRiskGroupParamsProvider>();                    
            _nominalCurrencyProvider = Container.Resolve<INominalCurrencyProvider>();
            _yieldsProvider = Container.Resolve<IElrolorYieldsProvider>();
            _couponYieldProvider = Container.Resolve<ICouponYieldProvider>();

            // Requested first, and its result is discarded.
            WarmupEfirNominalCurrency(isin, calcDate, editions.MarketRisk);
            
            // Both flags start false and are changed only by WarmupEfirHasPercentRisk through ref;
            // if every has-risk query fails, they stay false.
            bool hasPercentRisk = false; // Есть ли процентный риск
            bool hasFondRisk = false;    // Есть ли фондовый риск
            
            WarmupEfirRiskGroup(isin, calcDate, useFrozenDates, fundingFlags, editions, hasPercentRisk, false,
                positionOpenDate);
            
            // Has-risk answers are fetched synchronously, so hasPercentRisk holds the server's
            // answer before the rule warm-up that depends on it runs.
            WarmupEfirHasPercentRisk(isin, calcDate, editions.MarketRisk, ref hasPercentRisk, ref hasFondRisk);

            // Skipped entirely when the instrument has no percent risk; offerEnable is fixed to
            // false for these requests.
            WarmupEfirRiskGroupRule(isin, calcDate, useFrozenDates, editions, hasPercentRisk, false,
                fundingFlags, positionOpenDate);

            // The returned yield is discarded.
            _couponYieldProvider.GetCouponYield(isin, calcDate, editions.MarketRisk);

            _yieldsProvider.WarmupCache(isin, calcDate);

            // Чувствительность риск-группы к изменению параметров                        
            WarmupEfirRiskGroupParam(isin, calcDate, useFrozenDates, editions.MarketRisk);

            // Started on the thread pool and not awaited: the method continues and returns without
            // waiting for the equity risk rate, and a failure of that request is not observed
            // here.
            Task.Run(async () => await _riskApi.EquityRiskRateAsync(new EquityRiskRateRequest
            {
                isin = isin,
                edition = editions.MarketRisk
            }));

            // Atomic increment, so parallel calls for different ISINs do not lose counts. The pass
            // is counted once the requests have been sent, not once they have all answered.
            Interlocked.Increment(ref _marketDataLoadCount);
        }

        #region Методы предзагрузки данных EFIR в кэш

        /// <summary>
        /// Sends one RiskGroupAsync request per funding flag when the instrument has percent risk;
        /// with flags {0, 1} that is two requests differing only in funding. The requests are
        /// fire-and-forget, so the method returns before any answer. cbrInstructions carries the
        /// name/value pairs built from editions.
        /// </summary>
        private void WarmupEfirRiskGroup(
            string isin,
            DateTime calcDate,
            bool useFrozenDates,
            IEnumerable<int> fundingFlags,
            Editions editions,
            bool hasPercentRisk,
            bool offerEnable,
            DateTime? positionOpenDate)
        {
            // Without percent risk nothing is sent.
            if (!hasPercentRisk)
                return;

            fundingFlags.ForEach(fundingFlag => Task.Run(async () => await _riskApi.RiskGroupAsync(new RiskGroupRequest
            {
                isin = isin,
                date = calcDate,
                funding = fundingFlag,
                offerEnable = offerEnable,
                useFrozenDates = useFrozenDates,
                edition = editions.MarketRisk,
                cbrInstructions = editions.ToNameValuePairs(),
                positionOpenDate = positionOpenDate
            })));
        }

        /// <summary>
        /// Mirror of WarmupEfirRiskGroup for RiskGroupRuleAsync, with the same guard and request
        /// fields. Its parameter order differs, with fundingFlags after offerEnable, so positional
        /// calls must follow this signature.
        /// </summary>
        private void WarmupEfirRiskGroupRule(
            string isin,
            DateTime calcDate,
            bool useFrozenDates,
            Editions editions,
            bool hasPercentRisk,
            bool offerEnable,
            IEnumerable<int> fundingFlags,
            DateTime? positionOpenDate)
        {
            if (!hasPercentRisk)
                return;

            fundingFlags.ForEach(fundingFlag => Task.Run(async () => await _riskApi.RiskGroupRuleAsync(new RiskGroupRuleRequest
            {
                isin = isin,
                date = calcDate,
                funding = fundingFlag,
                offerEnable = offerEnable,
                useFrozenDates = useFrozenDates,
                edition = editions.MarketRisk,
                cbrInstructions = editions.ToNameValuePairs(),
                positionOpenDate = positionOpenDate
            })));
        }
        
        /// <summary>
        /// Asks the has-risk provider about three risk types in turn, blocking on each answer with
        /// .Result. The percent and fond answers are written back through the ref flags; the
        /// commodity answer changes neither flag. Because .Result is used, a failed task reaches
        /// the caller as an AggregateException.
        /// </summary>
        private void WarmupEfirHasPercentRisk(
            string isin,
            DateTime calcDate,
            string edition,
            ref bool hasPercentRisk,
            ref bool hasFondRisk)
        {
            foreach (var riskType in new [] { "percent", "commodity", "fond" })
            {
                // The fond request is sent with a null edition, while percent and commodity carry
                // the given edition.
                var response = Task.Run(() => _instrumentHasRiskProvider.GetInstrumentHasRiskAsync(
                    new InstrumentHasRiskRequest
                    {
                        isin = isin,
                        date = calcDate,
                        riskType = riskType,
                        edition = riskType == "fond" ? null : edition
                    })).Result;

                // A missing response, or one with error text, leaves the flag at its previous
                // value (false from the caller) and moves on to the next type.
                if (response == null || !string.IsNullOrEmpty(response.Error))
                    continue;

                // A numeric HasRiskValue takes priority over the bool HasRisk, and any non-zero
                // value counts as risk. Example: HasRiskValue 1 gives true, 0 gives false, and no
                // value falls through to HasRisk.
                if (response.HasRiskValue.HasValue)
                {
                    switch (riskType)
                    {
                        case "percent":
                            hasPercentRisk = response.HasRiskValue.Value != 0;
                            break;
                        case "fond":
                            hasFondRisk = response.HasRiskValue.Value != 0;
                            break;
                    }
                    // Skips the HasRisk fallback below once a numeric answer has been applied.
                    continue;
                }
                
                // Reached only when HasRiskValue has no value.
                switch (riskType)
                {
                    case "percent":
                        hasPercentRisk = response.HasRisk;
                        break;
                    case "fond":
                        hasFondRisk = response.HasRisk;
                        break;
                }
            }
        }

        /// <summary>
        /// Requests nine named parameters for a single ISIN through the risk-group params provider.
        /// The last argument is fixed to false, and the call's result is discarded, so the method
        /// returns without using any value.
        /// </summary>
        private void WarmupEfirRiskGroupParam(string isin, DateTime calcDate, bool useFrozenDates, string edition)
        {
            var parameterNames = new[]
            {
                "FinToolType",
                "Issuer",
                "IsSubordinated",
                "FinToolShortNameRus",
                "FinToolFullNameRus",
                "GuaranteedAmountPct",
                "ExpirationDate",
                "ISSUERATE",
                "ISSUEDIVID"
            };
            
            _riskGroupParamsProvider.GetRiskParamsAsync(new[] { new TypedId(isin) }, calcDate, parameterNames, useFrozenDates, edition, false);
        }

        /// <summary>
        /// Same shape: one request keyed by the ISIN, with its result discarded.
        /// </summary>
        private void WarmupEfirNominalCurrency(string isin, DateTime calcDate, string edition)
        {
            _nominalCurrencyProvider.GetNominalCurrencyAsync(new TypedId(isin), calcDate, edition);
        }
        #endregion        
    }
}
