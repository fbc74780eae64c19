/*
 * Excel worksheet function that loads end-of-day trading results for a list of instruments on one
 * date. Arguments are prepared and parsed into an EndOfDayRequest; a failure there clears the
 * earlier output area and reports the error. The async body loads the field catalogue and settles
 * the field list: defaults, the time field, then validation. It sets the time-field format and
 * fetches rows from the archive provider. As an array formula it returns the values directly;
 * otherwise it queues format and table-writing operations beside the calling cell. Any Excel error
 * result also clears the previous output area.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using System;
using System.Linq;
using static System.StringExtensions;
using TableExtensions = Common.TableExtensions;

namespace RennoTra.EfirFunctions.Archive
{
    /// <summary>
    /// Функция для вызова команды EndOfDayMulti как формулы Excel. 
    /// Загружает данные из архива EFIR по списку инструментов на заданную дату.
    /// </summary>
    class EfirEndOfDayMultiFunction : BaseTableFunction
    {
        /// <summary>
        /// Source of the end-of-day rows themselves.
        /// </summary>
        private readonly IArchiveComProvider _archiveComProvider;
        /// <summary>
        /// Supplies the EndOfDayFieldsEx catalogue that is used for the default fields, for
        /// validation and for formats.
        /// </summary>
        private readonly IUniversalFieldsProvider _fieldsProvider;
        /// <summary>
        /// Field code compared with EqualsInvariant wherever the time column is added, looked up or
        /// given a date format.
        /// </summary>
        private const string TIME_FIELD = "time";

        public EfirEndOfDayMultiFunction(FunctionRequirements requirements,
                                         IArchiveComProvider archiveComProvider,
                                         IUniversalFieldsProvider fieldsProvider,
                                         IOperationsFactory factory)
            : base(requirements, factory)
        {
            _archiveComProvider = archiveComProvider;
            _fieldsProvider = fieldsProvider;
        }

        [ExcelDna.Integration.ExcelFunction(
             Description = "Загружает итоги торгов по списку инструментов на определённую дату",
             Category = "EFIR Functions", IsVolatile = false)]
        public object EfirEndOfDayMulti(
            [RennoTraArgument(AllowReference = true, Name = "Instrument TypedIds", Description = "Коды торговых инструментов")] object instrumentTypedIds,
            [RennoTraArgument(AllowReference = true, Name = "Date", Description = "Дата торгов")] object date,
            [RennoTraArgument(AllowReference = true, Name = "Fields", Description = "(необязательный для режима таблицы) Список полей", Default = null)] object fields,
            [RennoTraArgument(AllowReference = true, Name = "Date Type",
                 Description = "(необязательный) Дата возвращаемых данных:\n"
                            + "'ACTUAL' - равна аргументу Date,\n"
                            + "'LAST_TRADE_DATE' (по умолчанию) - равна дате последней сделки не позже Date,\n"
                            + "'LAST_SESSION_DATE' - данные на ближайшую предшествующую дату, когда по инструменту проводились торги, независимо от совершенных сделок",
                Default = "LAST_TRADE_DATE",
                Acceptable = new object[] { "ACTUAL", "LAST_TRADE_DATE", "LAST_SESSION_DATE" })] object dateType,
            [RennoTraArgument(AllowReference = true, Name = "Use Official Results",
                 Description = "(необязательный) 0 (по умолчанию) - данные берутся из архива EFIR,\n"
                              + "1 - данные берутся из официальных результатов биржи",
                Default = false)] object official,
            [KeepEmptyStrings()]
            [RennoTraArgument(Name = "Trade Sites", Description = "(необязательный) Идентификаторы ID из справочника «Торговые площадки» или коды режима торгов МБ (BOARDID). " +
                                          "Используются для уточнения кодов инструментов, не являющихся ID_ISS",
                 AllowReference = true, Default = null)] object exchangeOrBoardIds,
            [RennoTraArgument(AllowReference = true, Name = "Add Time Field", Description = "(необязательный) Принудительно отображать поле Time. По умолчанию ИСТИНА (1)",
                 Default = true)] object addTimeField,
            [RennoTraArgument(AllowReference = true, Name = "Only Date In Time Field", Description = "(необязательный) Отображать в поле Time"
                 + " только дату без времени. По умолчанию ЛОЖЬ (0)", Default = false)] object onlyDateInTimeField,
            [RennoTraArgument(AllowReference = true, Name = "Orientation", Description = "(необязательный) Ориентация (0 - вериткальная, 1 - горизонтальная, нет значения - определяется автоматически, для режима талицы по умолчанию 0)",
                 Default = null)] object orientation,
            [RennoTraArgument(AllowReference = true, Name = "Show Headers",
            Description = "(необязательный) Отображать заголовки полей. 0 или None - не отображать, 1 или Codes - отображать коды полей, 2 или Captions - отображать описания полей (по умолчанию)",
                Default = TableExtensions.ShowHeader.Captions)] object showHeaders)
        {
            // The values are passed in the declared parameter order next to this method's
            // metadata, so adding or reordering a parameter needs the same change here.
            var prepared = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), [instrumentTypedIds, date, fields, dateType, official, exchangeOrBoardIds, addTimeField, onlyDateInTimeField, orientation, showHeaders]);

            if (prepared.HasError)
                return prepared.Error;

            // On a bad argument the area left by
            // an earlier result is cleared so stale rows do not stay under an error.
            if (!BaseParamsParser.TryCreateRequest(prepared, out EndOfDayRequest request))
            {
                // The request may be only partly filled here; ClearDataAreaIfRequest needs just
                // its mode, instruments and fields.
                ClearDataAreaIfRequest(request);
                return ErrorReport(request);
            }

            var result = ReturnCallAsync(prepared, async () =>
            {
                var allFields = await _fieldsProvider.GetFieldsAsync<EndOfDayFieldsEx>();
                var availableFields = allFields.Select(v => v.Code).ToHashSetInvariant();

                // An empty field list is an error for array formulas. In table mode it becomes the
                // catalogue's default fields, and the time field stays among them only when
                // AddTimeField is true.
                if (request.Fields.HasNothing())
                {
                    if (request.ArrayFunction)
                        return GenericError(prepared, "Не указан список полей");

                    request.Fields = allFields.Where(f => f.IsDefault).Where(f => !f.Code.EqualsInvariant(TIME_FIELD) || request.AddTimeField).Select(f => f.Code).ToArray();
                }

                // In table mode the time field is appended when it is requested and missing, so
                // fields A and B become A, B and time.
                if (!request.ArrayFunction && !request.Fields.ContainsInvariant(TIME_FIELD) && request.AddTimeField)
                {
                    request.Fields = request.Fields.Concat([TIME_FIELD]).ToArray();
                }

                // Orientation is set only after the field list is final, because it depends on
                // both the instrument and field lists.
                request.SetOrientation(request.InstrumentTypedIds, request.Fields);

                // This is a lazy query: it is evaluated by HasAny and again when the invalid
                // fields are listed in the error.
                var invalidFields = request.Fields.Where(v => !availableFields.Contains(v));

                if (invalidFields.HasAny())
                    return InvalidArgumentError(prepared, nameof(EndOfDayRequest.Fields), invalidFields, [@"См. команду ""Поля функции EfirEndOfDayMulti"""]);

                // Headers are not needed here; the tuple supplies the codes and formats in the
                // order of request.Fields.
                var tuple = BaseFunctionExt.GetSelectedTuple(allFields, request.Fields, TableExtensions.ShowHeader.None);
                var timeFieldIndex = tuple.Codes.IndexOf(v => v.EqualsInvariant(TIME_FIELD));
                if (timeFieldIndex > -1)
                {
                    var formats = tuple.Formats.ToArray();
                    // The time column's format is replaced so that it shows a date alone or a date
                    // with seconds, as requested.
                    formats[timeFieldIndex] = request.OnlyDateInTimeField ? ExcelNumberFormat.Date : ExcelNumberFormat.DateTimeWithSeconds;
                    tuple.Formats = formats;
                }

                var rows = await _archiveComProvider.GetEndOfDayAsync(request.InstrumentTypedIds, request.Date, request.DateType, request.Official, request.ExchangeOrBoardIds);

                // Array mode never shows headers. Orientation falls back to vertical when it is
                // not set, and headers go before the formula cell only in table mode when they are
                // visible.
                var tableDefinition = new TableExtensions.TableDefinition<EndOfDayFieldsEx>(rows)
                {
                    Fields = request.Fields,
                    Formats = tuple.Formats,
                    ShowHeader = request.ArrayFunction ? TableExtensions.ShowHeader.None : request.ShowHeaders,
                    Orientation = request.Orientation ?? TableExtensions.Orientation.Vertical,
                    HeaderBeforeFormula = !request.ShowHeaders.IsHidden() && !request.ArrayFunction
                };

                if (request.ArrayFunction)
                    return tableDefinition.GetDataArray().ConvertDates("dd.MM.yyyy");

                // An empty result clears what an earlier call wrote, and then goes on to write the
                // empty table.
                if (!rows.HasAny())
                {
                    ClearDataAreaIfRequest(request);
                }

                // When IntersectsWith reports a clash with the range the table would cover, an
                // error is returned and nothing is written.
                if (request.IntersectsWith(tableDefinition.GetEntireRange(request.Caller)))
                    return IntersectionError(prepared);

                // Formats are queued before the rows, so the cells are formatted before the data
                // arrives.
                prepared.AddOperation(Factory.ApplyFormatsOperation(request.Caller, tableDefinition));
                prepared.AddOperation(Factory.RowsToTableOperation(request.Caller, tableDefinition));

                return tableDefinition.RowsToTableOperation(request.Caller, Factory);
            });

            // Any ExcelError from the call, including the validation errors above, clears the area
            // an earlier result left.
            if (result is ExcelDna.Integration.ExcelError error)
                ClearDataAreaIfRequest(request);

            return result;
        }

        /// <summary>
        /// Does nothing for array formulas. It clears as many cells as there are instruments by
        /// field count, using 10 fields when the list is still unknown, and skips the clear when no
        /// instruments were parsed.
        /// </summary>
        private void ClearDataAreaIfRequest(EndOfDayRequest request)
        {
            if (!request.ArrayFunction)
            {
                request.SetOrientation(request.InstrumentTypedIds, request.Fields);

                if (request.InstrumentTypedIds.HasAny())
                    BaseFunctionExt.ClearDataArea(request, Factory, request.Fields?.Length ?? 10, request.InstrumentTypedIds.Length);
            }
        }

        /// <summary>
        /// Filled by BaseParamsParser from the prepared arguments; its Caller, ArrayFunction and
        /// Orientation are used above.
        /// </summary>
        class EndOfDayRequest : global::Common.ExcelInvokeParams
        {
            public TypedId[] InstrumentTypedIds { get; set; }

            public DateTime Date { get; set; }

            public string DateType { get; set; }

            public bool Official { get; set; }

            public string[] Fields { get; set; }

            public TypedId[] ExchangeOrBoardIds { get; set; }

            public bool AddTimeField { get; set; }

            public bool OnlyDateInTimeField { get; set; }

            public TableExtensions.ShowHeader ShowHeaders { get; set; }
        }
    }
}
