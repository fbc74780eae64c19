/*
 * Declares the add-in's programmatic COM interface, which mostly drives Excel worksheets. Callers
 * name sheets, columns, cells and first rows, and the methods fill formulas, resolve derivative
 * positions, compute capital load and stress scenarios, import and clean portfolios, and clone
 * report blocks. Alongside these sit currency, commodity and instrument code lookups, dialogs that
 * hand back results, version queries, and a start/finish pair for bulk calculation.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    /// <summary>
    /// Интерфейс программного доступа к функциям надстройки
    /// </summary>
    [ComVisible(true), Guid("9860a308-1a74-11ea-88a1-186024a4f1ba")]
    public interface IEfirApi
    {
        /// <summary>
        /// sheetFrom and sheetTo are optional even though required parameters follow them, so a VBA
        /// caller skips them with an empty slot or by naming the later arguments. linkColumn1,
        /// linkColumn2 and markColumn also default to null.
        /// </summary>
        [Description("Транслирует позиции ПФИ в позиции базовых инструментов и валют")]
        void ResolvePfiPositions([Optional] [DefaultParameterValue(null)] string sheetFrom, string cellFrom, [Optional] [DefaultParameterValue(null)] string sheetTo, string cellTo, DateTime calculationDate, double currencyDimension, [Optional] [DefaultParameterValue(null)] string linkColumn1, [Optional] [DefaultParameterValue(null)] string linkColumn2, object fillColor, string commentFormat, [Optional] [DefaultParameterValue(null)] string markColumn);

        /// <summary>
        /// FillFormulasEx below does the same job but requires sheetName and adds optional comment
        /// texts for automatic and manual cells.
        /// </summary>
        [Description("Заполняет формулы на листе Excel")]
        void FillFormulas([Optional] [DefaultParameterValue(null)] string sheetName, string keyColumn, string formulaColumnFrom, string formulaColumnTo, int firstRow);

        /// <summary>
        /// CalcLoadOnCapital works from single columns. CalcComplexLoadOnCapital replaces
        /// positionColumn and pfiMarkColumn with basePositionLinks and an integer
        /// basePositionOffset. Both name a resultColumn and a firstRow and take marketRiskCellName
        /// and a showProgress flag.
        /// </summary>
        [Description("Рассчитывает колонку с нагрузкой на капитал")]
        void CalcLoadOnCapital([Optional] [DefaultParameterValue(null)] string sheetName, string positionColumn, string resultColumn, string pfiMarkColumn, int firstRow, string marketRiskCellName, bool showProgress);

        [Description("Рассчитывает колонку с нагрузкой на капитал по ПФИ")]
        void CalcComplexLoadOnCapital([Optional] [DefaultParameterValue(null)] string sheetName, object basePositionLinks, int basePositionOffset, string resultColumn, int firstRow, string marketRiskCellName, bool showProgress);

        /// <summary>
        /// range is passed as a string rather than an object. When omitted, fileName defaults to
        /// null and codePage to -1.
        /// </summary>
        [Description("Сохраняет содержимое диапазона ячеек в текстовый файл")]
        void SaveCellsToTxt(string range, [Optional] [DefaultParameterValue(null)] string fileName, [Optional] [DefaultParameterValue(-1)] int codePage);

        /// <summary>
        /// DeletePfi takes no sheet name, unlike CleanupPortfolio and the FillFormulas methods.
        /// </summary>
        [Description("Удаляет выбранные позиции ПФИ на текущей странице Excel")]
        void DeletePfi(string pfiCodeColumn, string linkColumn1, string linkColumn2);

        [Description("Подчищает 'мусорные' записи из Состава портфеля")]
        void CleanupPortfolio([Optional] [DefaultParameterValue(null)] string sheetName, string positionColumn, string pfiMarkColumn, int firstRow);

        [Description("Сравнивает версию документа с версией надстройки. Учитываются только первые два компонента версии: major и minor version.")]
        int CompareWithAddinVersion(string documentVersion);

        /// <summary>
        /// The longest signature here, with 21 required positional parameters. Portfolio sheet and
        /// columns come first, then scenario sheet and columns, then two type ranges, the
        /// gBondTypes, cBondTypes, shareTypes and moneyTypes lists as object, and totalRow last.
        /// </summary>
        [Description("Рассчитывает сценарии стресс-тестирования")]
        void CalcStressScenarios(string portfolioSheetName, int portfolioFirstRow, string positionColumn, string pfiMarkColumn, string instrumentTypeColumn, string durationColumn, string convexityColumn, string currencyColumn, string scenariosSheetName, int scenariosFirstRow, string gBondGrouthColumn, string cBondGrouthColumn, string currencyFallColumn, string indexFallColumn, string instrumentTypesRange, string pfiInstrumentTypesRange, object gBondTypes, object cBondTypes, object shareTypes, object moneyTypes, int totalRow);

        /// <summary>
        /// All ten parameters are required, including the putUnknownInstruments and showMessages
        /// flags.
        /// </summary>
        [Description("Импорт портфеля из файлов ЦФТ")]
        void LoadCftFiles(string portfolioSheetName, int portfolioFirstRow, string pfiSheetName, int pfiFirstRow, string dateCell, string dateFormat, string expirationFormat, string outDateAddress, bool putUnknownInstruments, bool showMessages);

        /// <summary>
        /// The int result is the count of blocks created, so 0 means none were missing.
        /// </summary>
        [Description("Клонирует недостающие блоки ОПР, возвращает количество созданных блоков ОПР")]
        int CloneOprBlocks(string reportCurrenciesRange, int reportOprRow, string portfolioSheetName, string nominalCurrencyColumn, int portfolioFirstRow, string oprSheetName, string oprCurrencyColumn, string oprValueColumn, string oprTemplateSheetName, int oprTemplateFirstRow, int oprTemplateLastRow);

        [Description("Копирует текущий выбранный Range в виде одной строки с разделением через запятую")]
        void CopyAsString();

        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// StartBulkCalculation and FinishBulkCalculation take no arguments and are meant to be
        /// called as a pair around a run of calculations.
        /// </summary>
        [Description("Отмечает, что начинаются массовые рассчеты Efir Add-In")]
        void StartBulkCalculation();

        [Description("Отмечает, что массовые рассчеты Efir Add-In завершены")]
        void FinishBulkCalculation();

        /// <summary>
        /// fields, eventTypes and isShowDefault are passed by reference, so the caller supplies
        /// current values and reads any updated ones back from the same variables. The bool result
        /// is separate from them.
        /// </summary>
        [Description("Показывает форму настройки полей календаря событий")]
        bool ShowTimeTableSettingsForm(string fintoolType, ref string fields, ref string eventTypes, ref bool isShowDefault);

        /// <summary>
        /// companyIdColumn and companyIdCommodityColumn are the only optional parameters and
        /// default to null.
        /// </summary>
        [Description("Заполняет таблицу товаров для расчета Общего Товарного Риска")]
        void FillCommodityList(string portfolioSheetName, int portfolioFirstRow, string instrumentNameColumn, string positionColumn, string commodityRiskColumn, string commoditySheetName, int commodityFirstRow, string commodityNameColumn, string formulaColumnFrom, string formulaColumnTo, [Optional] [DefaultParameterValue(null)] string companyIdColumn, [Optional] [DefaultParameterValue(null)] string companyIdCommodityColumn);

        /// <summary>
        /// Takes the same parameters as ResolvePfiPositions plus a trailing optional moexPriceType,
        /// so any ResolvePfiPositions argument list is also valid here.
        /// </summary>
        [Description("Транслирует позиции ПФИ в позиции базовых инструментов и валют. Позволяет выбирать тип цены для активов МБ.")]
        void ResolvePfiPositions2([Optional] [DefaultParameterValue(null)] string sheetFrom, string cellFrom, [Optional] [DefaultParameterValue(null)] string sheetTo, string cellTo, DateTime calculationDate, double currencyDimension, [Optional] [DefaultParameterValue(null)] string linkColumn1, [Optional] [DefaultParameterValue(null)] string linkColumn2, object fillColor, string commentFormat, [Optional] [DefaultParameterValue(null)] string markColumn, [Optional] [DefaultParameterValue(null)] string moexPriceType);

        [Description("Инициализирует справочник пользовательских инструментов")]
        void LoadCustomInstruments([Optional] [DefaultParameterValue(null)] object workbook);

        /// <summary>
        /// This name lookup and the ISO 4217 lookup below both return a string and take an optional
        /// calcDate.
        /// </summary>
        [Description("Возвращает трехбуквенный код валюты по ее полному имени")]
        string GetCurrencyCodeByName(string currencyName, [Optional] [DefaultParameterValue(null)] object calcDate);

        /// <summary>
        /// instruments is typed IRiskInstruments rather than object, so the caller must pass an
        /// object implementing that interface. edition and batchSize are required, while
        /// statusBarPrefix, bankNormEdition, positionOpenDate and cancellation are optional.
        /// </summary>
        [Description("Загружает в кэш данные, необходимые для расчета рыночного риска")]
        bool LoadMarketRiskDataEx(IRiskInstruments instruments, DateTime calcDate, bool offerEnable, bool useFrozenDates, string edition, int batchSize, [Optional] [DefaultParameterValue(null)] string statusBarPrefix, [Optional] [DefaultParameterValue(null)] string bankNormEdition, [Optional] [DefaultParameterValue(null)] object positionOpenDate, [Optional] [DefaultParameterValue(null)] object cancellation);

        [Description("Проверяет наличие соединения с сервером Efir.DataHub")]
        bool CheckDataHubConnection();

        [Description("Возвращает трехбуквенный код валюты по коду ISO 4217")]
        string GetCurrencyCodeIsoCode(int isoCode, [Optional] [DefaultParameterValue(null)] object calcDate);

        [Description("Убирает пробелы и символы табуляции в начале и конце строки")]
        string TrimString(string val);

        [Description("Является ли строка кодом валюты, актуальным на заданную дату")]
        bool IsCurrencyCode(string val, [Optional] [DefaultParameterValue(null)] object calcDate);

        [Description("Возвращает код товара для драгметалла")]
        string GetPreciousMetalCode(string code);

        [Description("Проверяет, является ли заданный код - товаром (нефть, зерно и пр.)")]
        bool IsCommodityCode(string code);

        [Description("Возвращает код базового актива для биржевого ПФИ")]
        string GetBaseAssetCode(string pfiCode, [Optional] [DefaultParameterValue(null)] object calcDate);

        /// <summary>
        /// edition defaults to the literal "511-П" and calcDate to null, and the result is an int
        /// code.
        /// </summary>
        [Description("Возвращает тип рыночного риска, применимого к инструменту: 1 - валютный, 2 - процентный, 3 - фондовый, 4 - товарный")]
        int GetGammaVegaRiskType(string isin, [Optional] [DefaultParameterValue(null)] object calcDate, [Optional] [DefaultParameterValue("511-П")] string edition);

        [Description("Проверяет, является ли заданный код - действующим кодом инструмента (ISIN или RegCode)")]
        bool IsInstrumentCode(string code);

        /// <summary>
        /// Both message-box methods return a result object rather than a plain value,
        /// IProgressInterruptResult here and IQueryValueResult below. In each, only message is
        /// required.
        /// </summary>
        [Description("Показывает окно с сообщением, с возможностью продолжить или остановить обработку данных")]
        IProgressInterruptResult ShowProgressInterruptMsgBox(string message, [Optional] [DefaultParameterValue(null)] string title, [Optional] [DefaultParameterValue(null)] object dontAskAnymore, [Optional] [DefaultParameterValue(null)] string dontAskAnymoreCaption, [Optional] [DefaultParameterValue(null)] string continueCaption, [Optional] [DefaultParameterValue(null)] string stopCaption);

        [Description("Показывает окно с сообщением и полем для ввода значения")]
        IQueryValueResult ShowQueryValueMsgBox(string message, [Optional] [DefaultParameterValue(null)] string title, [Optional] [DefaultParameterValue(null)] object initialValue, [Optional] [DefaultParameterValue(null)] string valueType);

        /// <summary>
        /// Returns object rather than ITableResult, unlike the table lookups elsewhere; id and date
        /// are both required.
        /// </summary>
        [Description("Загружает из EFIR данные по одному опциону на определённую дату")]
        object OptionValues(string id, DateTime date);

        [Description("Обновляет данные в таблицах на всех листах активной книги Excel")]
        void RefreshAllListObjects([Optional] [DefaultParameterValue(null)] object calcDate);

        [Description("Заполняет формулы на листе Excel в указанном диапазоне столбцов")]
        void FillFormulasEx(string sheetName, string keyColumn, string formulaColumnFrom, string formulaColumnTo, int firstFormulaRow, [Optional] [DefaultParameterValue(null)] string commentForAutoCell, [Optional] [DefaultParameterValue(null)] string commentForManualCell);

        /// <summary>
        /// Declared as object so it can carry either a date or a number, which means callers should
        /// test the type before using the result.
        /// </summary>
        [Description("Показывает диалог выбора даты. Возвращает дату. Возвращает 0 при отмене выбора.")]
        object ShowCalendar([Optional] [DefaultParameterValue(null)] object minDate, [Optional] [DefaultParameterValue(null)] object maxDate);

        [Description("Возвращает версию надстройки")]
        string GetAddinVersion();

        [Description("Возвращает версию шаблона RennoTra активной книги")]
        string GetActiveWorkbookVersion();

        /// <summary>
        /// Takes the worksheet as object and reports the outcome as a bool. RefreshAllListObjects
        /// above covers every sheet of the active book and returns nothing.
        /// </summary>
        [Description("Обновляет данные на указанном листе в таблице, связанной с командой")]
        bool RefreshListObject(object worksheet);
    }
}
