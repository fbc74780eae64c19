#nullable enable

namespace RennoTra.EfirFunctions
{
    using global::Common;
    using DataHubAdapter;
    using Efir.DataHub.Models.Models.Archive;
    using RennoTra.Helpers;
    using RennoTra.Models;
    using RennoTra.Operations;
    using RennoTra.Providers;
    using ExcelDna.Integration;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Функции прогрузки архива на конец дня
    /// </summary>
    class EfirEndOfDayFunction : BaseTableFunction
    {
        /// <summary>
        /// Used to load end-of-day archive values for one instrument.
        /// </summary>
        private readonly IArchiveApi _archiveApi;
        private readonly IElrolorFieldsProvider _efirFieldsProvider;


        /// <summary>
        /// Получить массив форматов полей
        /// </summary>
        /// <param name="onlyDateInTimeField">Только отображать дату в поле старта</param>
        /// <returns>Перечень форматов полей</returns>
        private static System.Collections.Generic.Dictionary<string, string> GetFieldsFormats(bool onlyDateInTimeField)
        {
            return new(StringComparer.InvariantCultureIgnoreCase)
            {
                ["CONSENSUS_TIME"]          = ExcelNumberFormat.DateTimeWithSeconds,
                ["CPN_DATE"]                = ExcelNumberFormat.DateTimeWithSeconds,
                ["LAST_TIME"]               = ExcelNumberFormat.DateTimeWithSeconds,
                ["MAT_DATE"]                = ExcelNumberFormat.DateTimeWithSeconds,
                ["PUBLICATION_DATE"]        = ExcelNumberFormat.DateTimeWithSeconds,
                ["TIME"]                    = onlyDateInTimeField ? ExcelNumberFormat.Date : ExcelNumberFormat.DateTimeWithSeconds,
                ["ADD_DATE"]                = ExcelNumberFormat.DateTimeWithSeconds,
                ["UPDATE_DATE"]             = ExcelNumberFormat.DateTimeWithSeconds
            };
        }

        public EfirEndOfDayFunction(FunctionRequirements requirements,
                                    IArchiveApi archiveApi,
                                    IElrolorFieldsProvider efirFieldsProvider,
                                    IOperationsFactory factory
            )
            : base(requirements, factory)
        {
            _archiveApi = archiveApi;
            _efirFieldsProvider = efirFieldsProvider;
        }

        #region Загрузка архива
        /// <summary>
        /// Loads archive values for one instrument on one date and writes them as a table on the
        /// sheet or into an array.
        /// </summary>
        [ExcelFunction(Description = "Загружает из EFIR данные по одному инструменту на определённую дату", Category = "EFIR Functions", IsVolatile = false)]
        public object EfirEndOfDay
        (
            [Optional]
            [DefaultParameterValue(null)]
            [ExcelArgument(AllowReference = true, Name = "Id", Description = "(необязательный) Торговый идентификатор инструмента (ID_ISS)")] object id,
            [ExcelArgument(AllowReference = true, Name = "Date", Description = "Строка или ячейка в формате: DD.MM.YYYY")] object date,
            [ExcelArgument(AllowReference = true, Name = "Fields", Description = "Список полей - строка или диапазон ячеек.\n" +
                                                                                 "Пример: TIME;BID;ASK;LAST")] object fields,
            [DefaultValue("LAST_TRADE_DATE")]
            [AcceptableValues("ACTUAL", "LAST_TRADE_DATE", "LAST_SESSION_DATE")]
            [ExcelArgument(AllowReference = true, Name = "DateType", Description = "(необязательный) Дата возвращаемых данных:\n" +
                                                                                   "'ACTUAL' - равна аргументу Date,\n" +
                                                                                   "'LAST_TRADE_DATE' (по умолчанию) - равна дате последней сделки не позже Date,\n" +
                                                                                   "'LAST_SESSION_DATE' - данные на ближайшую предшествующую дату, когда по инструменту проводились торги, независимо от совершенных сделок")] object dateType,


            [DefaultValue(false)]
            [ExcelArgument(AllowReference = true, Name = "UseOfficialResults", Description = "(необязательный) 0 (по умолчанию) - данные берутся из архива EFIR,\n" +
                                                                                              "1 - данные берутся из официальных результатов биржи")] object official,
                        
            [DefaultValue(null!)]
            [ExcelArgument(AllowReference = true, Name = "Isin", Description = "ISIN инструмента (может задаваться вместо Id)")] object isin,

            [ExcelArgument(Name = "TradeSite", Description = "(необязательный) Идентификатор ID из справочника «Торговые площадки» или код режима торгов МБ (BOARDID)." +
                                                             " Используется для уточнения указанного Isin", AllowReference = true)]
            [DefaultValue(null!)] object exchangeIdOrBoardId,            

            [DefaultValue(true)]
            [ExcelArgument(AllowReference = true, Name = "AddTimeField", Description = "(необязательный) Принудительно отображать поле Time. По умолчанию ИСТИНА (1)")] object addTimeField,

            [DefaultValue(false)]
            [ExcelArgument(AllowReference = true, Name = "Only Date In Time Field", Description = "(необязательный) Отображать в поле Time только дату без времени (по умолчанию false)")]        
            object onlyDateInTimeField,

            [DefaultValue(false)]
            [ExcelArgument(AllowReference = true, Name = "Show Names", Description = "(необязательный) Отображать заголовки полей (для режима таблицы)")]
            object showNames
        )
        {
            // The order of values must match the parameter order of the method.
            var prepared = PrepareCall(MethodBase.GetCurrentMethod()!,
            [
                id, date, fields, dateType, official, isin, exchangeIdOrBoardId, addTimeField, onlyDateInTimeField, showNames
            ]);

            if (prepared.HasError)
                return prepared.Error!;

            // Parsed without table mode and without EFIR field lookup; the request type defines
            // which arguments are mapped.
            if(!BaseParamsParser.TryCreateRequest<EndOfDayRequest>(prepared, out EndOfDayRequest request, tableMode: false, usingEfirFields: false))
            {
                return ErrorReport(request);
            }

            // An instrument is required: either a non-empty Isin or a non-zero Id.
            if (request.Isin.IsNone() && request.Id == 0)
            {
                // For a non-array call the area the output would take (one row, one column per
                // field) is cleared, so values from an earlier result are not left behind.
                if(!request.ArrayFunction)
                    BaseFunctionExt.ClearSheetArea(request, Factory, request.Fields!.Length, 1);

                return GenericError(prepared, "Аргумент \"Id\" или \"Isin\" не указан");
            }

            // TradeSite is taken from the raw argument and narrows the instrument given by Isin.
            request.TradeSite = HistoryProvider.GetExchangeOrBoardString(exchangeIdOrBoardId, request);


            return ReturnCallAsync(prepared, async () =>
            {
                var rows = await _archiveApi.GetHistoryEfirFieldsAsync(request.Instrument, request.Date, request.DateType, request.Official, request.Fields, true, request.TradeSite);

                if (!rows.Success)
                    return GenericError(prepared, "Ошибка получения архива EFIR: " + rows.Error);

                // An empty result is reported as a no-match error, not as an empty table.
                if (rows.IsEmpty)
                    return BaseFunctionExt.NoMatchErrorReport;

                // Field display names and formats come from the field provider, with headers
                // depending on ShowNames.
                var showFields = await _efirFieldsProvider.GetFields(request.Fields!, request.ShowNames);
                var table = new TableExtensions.TableDefinition<IHistoryFields>()
                {
                    // формат таблицы
                    Names = showFields.Select(f => f.FieldName).ToArray(),
                    Format = showFields.Select(f => f.ExcelNumberFormat == null ? -1 : Convert.ToInt64(f.ExcelNumberFormat, CultureInfo.InvariantCulture)).ToArray(),
                    FormatsAndNames = GetFieldsFormats((bool)prepared.Args["onlyDateInTimeField"]!).Select(kv => (fieldName: kv.Key, format: kv.Value)).ToArray(),
                    AddTimeFieldIfNotPresent = (bool)prepared.Args["addTimeField"]!,
                    Rows = rows.Value!.ToArray()
                };

                // обработка результата
                return table.RowsToTableOperation(request.Caller, Factory);
            });
        }

        /// <summary>
        /// Request filled from the function arguments by the parameter parser.
        /// </summary>
        private class EndOfDayRequest : ExcelInvokeParams
        {
            public long Id { get; set; }
            public string? Isin { get; set; }
            public DateTime Date { get; set; }
            public string DateType { get; set; }
            public bool Official { get; set; }
            public string[]? Fields { get; set; }            
            public string? TradeSite { get; set; }

            public object? ExchangeIdOrBoardId { get; set; }

            /// <summary>
            /// Id takes priority over Isin; Isin is only used when Id is 0, which the check above
            /// makes non-empty.
            /// </summary>
            public string Instrument => (Id != 0) ? Id.ToString(CultureInfo.InvariantCulture) : Isin!;

            public bool AddTimeField { get; set; }
            public bool OnlyDateInTimeField { get; set; }
            public bool ShowNames { get; set; }
        }
        #endregion
    }
}
