/*
 * Loads end-of-day archive data for a single instrument and writes it into a worksheet range. The
 * Excel function checks its arguments and maps them into the private EndOfDayRequest. It requires
 * either Id or Isin, then resolves the trade site from the raw argument. It then asynchronously
 * queries the archive API with the chosen date, date type and fields. Returned rows become a table
 * whose captions come from the field provider and whose number formats come from GetFieldsFormats.
 * The table is written back through an operation built by the inherited Factory.
 */
#nullable enable

namespace RennoTra.EfirFunctions
{
    using global::Common;
    using TableExtensions = global::Common.TableExtensions;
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
        /// Supplies the archive rows themselves.
        /// </summary>
        private readonly IArchiveApi _archiveApi;
        /// <summary>
        /// Supplies field metadata, whose Russian full names become column captions.
        /// </summary>
        private readonly IElrolorFieldsProvider _efirFieldsProvider;


        /// <summary>
        /// Получить массив форматов полей
        /// </summary>
        /// <param name="onlyDateInTimeField">Только отображать дату в поле старта</param>
        /// <returns>Перечень форматов полей</returns>
        private static System.Collections.Generic.Dictionary<string, string> GetFieldsFormats(bool onlyDateInTimeField)
        {
            // A new dictionary is built on every call, and its keys ignore case, so a requested
            // "time" still gets the TIME format. TIME is the only entry that depends on the flag:
            // it gets a date-only format when the flag is true.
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
        /// Id is optional with a null default, because Isin can be used instead. DateType defaults
        /// to LAST_TRADE_DATE, and only the three listed values are accepted.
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
            // The arguments are passed in parameter order together with this method's metadata.
            var prepared = PrepareCall(MethodBase.GetCurrentMethod()!,
            [
                id, date, fields, dateType, official, isin, exchangeIdOrBoardId, addTimeField, onlyDateInTimeField, showNames
            ]);

            if (prepared.HasError)
                return prepared.Error!;

            // Parsed with the parser's defaults; the request type defines which arguments are
            // mapped.
            if(!BaseParamsParser.TryCreateRequest<EndOfDayRequest>(prepared, out EndOfDayRequest request))
            {
                // Parsing failures are reported from the partly filled request.
                return ErrorReport(request);
            }

            // An Isin treated as none and an Id of 0 together mean that no instrument was given.
            if (request.Isin.IsNone() && request.Id == 0)
            {
                // For a call that is not an array function, a one-row area as wide as the
                // requested field list is cleared before the error is returned.
                if(!request.ArrayFunction)
                    BaseFunctionExt.ClearSheetArea(request, Factory, request.Fields!.Length, 1);

                return GenericError(prepared, "Аргумент \"Id\" или \"Isin\" не указан");
            }

            // TradeSite is built from the raw exchange or board argument together with the parsed
            // request, not from a parsed field.
            request.TradeSite = HistoryProvider.GetExchangeOrBoardString(exchangeIdOrBoardId, request);


            // The fetch runs asynchronously, so the calling thread is not held while the archive
            // responds.
            return ReturnCallAsync(prepared, async () =>
            {
                // Id goes to the service as the trading id, otherwise Isin is sent; the time field
                // is appended when it is asked for and not listed.
                var fields = request.AddTimeField && !request.Fields.ContainsInvariant("TIME") ? request.Fields!.Concat(["TIME"]).ToArray() : request.Fields!;
                // A non-zero Id wins: issId is sent and isin is left null. For example, Id 0 with
                // an Isin sends only the Isin. With Fields BID;ASK and AddTimeField true, the list
                // sent is BID, ASK, TIME. The date is first adjusted by CorrectDateForEndOfDay
                // according to DateType.
                var rows = await _archiveApi.EndOfDayAsync(new DataHubAdapter.EndOfDayRequestEx
                {
                    issId = request.Id != 0 ? request.Id : null,
                    isin = request.Id != 0 ? null : request.Isin,
                    date = request.Date.CorrectDateForEndOfDay(request.DateType),
                    dateType = request.DateType,
                    official = request.Official,
                    fields = fields,
                    tradeSite = request.TradeSite
                });

                // A failed request is reported with the full exception message appended.
                if (rows.Fail)
                    return GenericError(prepared, "Ошибка получения архива EFIR: " + rows.Exception.FullMessage());

                // A successful but empty result gives the no-match report instead of an empty
                // table.
                if (!rows.Value.HasAny())
                    return BaseFunctionExt.NoMatchErrorReport;

                // Field display names come from the field provider, formats by field name; headers
                // depend on ShowNames.
                var showFields = await _efirFieldsProvider.GetFieldsAsync();
                var formats = GetFieldsFormats(request.OnlyDateInTimeField);
                // Each caption is the provider's full name for the matching field name, or the raw
                // field code when none matches. Each format is the dictionary entry, or null. For
                // example, BID with no provider entry is shown as "BID" with no format.
                var table = new TableExtensions.TableDefinition<EndOfDayFieldsEx>(rows.Value)
                {
                    // формат таблицы
                    Fields = fields,
                    Captions = fields.Select(f => showFields.FirstOrDefault(n => n.name.EqualsInvariant(f))?.full_name_rus ?? f).ToArray(),
                    Formats = fields.Select(f => formats.TryGetValue(f, out var format) ? format : null).ToArray(),
                    ShowHeader = request.ShowNames ? TableExtensions.ShowHeader.Captions : TableExtensions.ShowHeader.None
                };

                // обработка результата
                return table.RowsToTableOperation(request.Caller, Factory);
            });
        }

        /// <summary>
        /// Filled by BaseParamsParser from the prepared call. Caller and ArrayFunction are used
        /// above and come from ExcelInvokeParams.
        /// </summary>
        private class EndOfDayRequest : ExcelInvokeParams
        {
            /// <summary>
            /// 0 stands for "not given" throughout the function.
            /// </summary>
            public long Id { get; set; }
            public string? Isin { get; set; }
            public DateTime Date { get; set; }
            public string DateType { get; set; }
            public bool Official { get; set; }
            public string[]? Fields { get; set; }            
            public string? TradeSite { get; set; }

            public object? ExchangeIdOrBoardId { get; set; }

            /// <summary>
            /// The Id as an invariant-culture string when it is non-zero, otherwise the Isin. For
            /// example, Id 12345 gives "12345".
            /// </summary>
            public string Instrument => (Id != 0) ? Id.ToString(CultureInfo.InvariantCulture) : Isin!;

            /// <summary>
            /// Controls whether TIME is appended to the requested fields when it is missing.
            /// </summary>
            public bool AddTimeField { get; set; }
            public bool OnlyDateInTimeField { get; set; }
            /// <summary>
            /// When true, the table header shows captions; otherwise no header row is written.
            /// </summary>
            public bool ShowNames { get; set; }
        }
        #endregion
    }
}
