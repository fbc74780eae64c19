/*
 * Loads corporate actions into an Excel table, filtered by the chosen instruments, companies, date
 * field and range, action kinds and message types. GetUpdateOptionsAsync checks the settings,
 * builds the request once and loads the action-kind names. It then returns table options whose
 * PageFetcher closure calls the API, sorts the rows, maps them to CorporateActionFields, adds each
 * row's kind name and passes the rows to FinishPaging. SetForm runs before that: it fills empty
 * code lists from the worksheet selection and links the form's kind-dictionary action.
 */
using Efir.DataHub.Models.Models.CorporateAction;
using Efir.DataHub.Models.Requests.V2.CorporateAction;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration.CustomUI;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using DataHubAdapter;
using Efir.DataHub.Models;
using RennoTra.Caches;

namespace RennoTra.Commands.EventsHandler
{
    /// <summary>
    /// As an IPagingCommand, this class sends rows to the table only through the PageFetcher set in
    /// GetUpdateOptionsAsync.
    /// </summary>
    internal class CorporateActions :
        BaseNonmodalCommand<ICorporateActionsSettingsForm, CorporateActionsSettings, CorporateActionsFieldsCmd>, IPagingCommand
    {
        /// <summary>
        /// _provider is used only to fetch the action-kind dictionary; the actions themselves come
        /// from _corporateActionApi.
        /// </summary>
        private readonly ICorporateActionsProvider _provider;
        private readonly IAddInLogger _logger;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly ICorporateActionApi _corporateActionApi;
        private readonly IEfirMapper _mapper;

        public CorporateActions(
            ICorporateActionsProvider provider,
            IAddInLogger logger,
            IUniversalFieldsProvider fieldsProvider,
            ICorporateActionApi corporateActionApi,
            IEfirMapper mapper) : base()
        {
            _provider = provider;
            _logger = logger;
            _fieldsProvider = fieldsProvider;
            _corporateActionApi = corporateActionApi;
            _mapper = mapper;
        }

        /// <summary>
        /// New settings set only the header type; empty code lists are filled later from the
        /// worksheet selection in SetForm.
        /// </summary>
        protected override CorporateActionsSettings GetDefaultSettings(Worksheet worksheet)
        {
            return new CorporateActionsSettings
            {
                HeaderType = HeaderTypes.Ruseng,
            };
        }

        protected override void SetForm(ICorporateActionsSettingsForm form, CorporateActionsSettings settings, Worksheet worksheet)
        {
            // Only empty lists are replaced with the selected instruments or companies, so saved
            // codes are kept.
            if (settings.InstrumentCodes.Codes.HasNothing())
            {
                settings.InstrumentCodes.Codes = worksheet.GetSelectedInstruments();
            }
            if (settings.CompanyCodes.Codes.HasNothing())
            {
                settings.CompanyCodes.Codes = worksheet.GetSelectedCompanies();
            }

            // The form calls this delegate to open the action-kind dictionary, which runs the
            // LoadCAKindTypes command.
            form.CAKindsDictionary = () =>
            {
                RunCommand<LoadCAKindTypes>();
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CorporateActionsSettings settings)
        {
            // The period is checked before the request is built; a missing From or To date below
            // becomes today, so both bounds always reach CreateActionsRequest.
            settings.EnsureValidPeriod();

            IEnumerable<CAFields> caFields = _fieldsProvider.GetCastedFields<CAFields>();
            // The request is built once and captured by the PageFetcher closure, so every fetch
            // sends the same filter and page size.
            var request = CreateActionsRequest(settings.InstrumentCodes.Codes,
                                               settings.CompanyCodes.Codes,
                                               GetDateField(settings.DateField),
                                               settings.DateFromValueAddress.Value ?? DateTime.Today.ToUnspecified(),
                                               settings.DateToValueAddress.Value ?? DateTime.Today.ToUnspecified(),
                                               settings.SelectedCAKinds,
                                               GetMessageTypes(caFields, settings.SelectedMessageTypes));

            // Kinds from all groups are flattened and keyed by code, so the fetcher can name each
            // row's act_code without another call.
            CAKindCollection data = await _provider.GetActionKindsAsync();
            var actionKinds = data.SelectMany(v => v.Kinds).ToDictionaryInvariant(v => v.Code, v => v.NameRus);
            ListObjectUpdateOptions opts = caFields.GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
                                                   .GetCommonOptions<CorporateActionFields>(settings);

            opts.NewListObjectAction = (ListObject listObject) =>
            {
                // A table with no data rows has no DataBodyRange, so formatting is skipped.
                if (listObject.DataBodyRange == null)
                {
                    return;
                }
                // Data rows take the header row's height and are aligned to the top.
                listObject.DataBodyRange.RowHeight = listObject.HeaderRowRange.RowHeight;
                listObject.DataBodyRange.VerticalAlignment = XlVAlign.xlVAlignTop;
            };
            opts.PageFetcher = (ListObjectBinding binding, ListObjectUpdateOptions opts, IPagingListForm form) =>
            {
                // If the response failed, Unsuccessful handles it and the fetcher returns without
                // calling FinishPaging.
                IQueryResult<IEnumerable<ActionsFields>> response = _corporateActionApi.GetActionsDefault(request);
                if (response.Unsuccessful(_logger, nameof(GetUpdateOptionsAsync)))
                    return;

                IEnumerable<ActionsFields> data;

                // Rows are sorted newest first by the ActionsFields property named by
                // settings.DateField as entered, not by the API name from GetDateField; if no
                // property matches, the API order is kept.
                if (typeof(ActionsFields).GetPropertiesDict().TryGetValue(settings.DateField, out PropertyInfo pi))
                {
                    data = response.Value.OrderByDescending(pi.GetValue);
                }
                else
                {
                    data = response.Value;
                }
                // CorporateActionType gets the Russian name for the row's act_code, or the default
                // when that code is not in the dictionary.
                IEnumerable<CorporateActionFields> fields = data.MapTo<CorporateActionFields>(_mapper)
                                                             .ForEach(v => v.CorporateActionType = actionKinds.GetValueOrDefault(v.act_code));
                FinishPaging(binding, opts, fields);
            };

            return opts;
        }

        private static ActionsRequest CreateActionsRequest(
            IEnumerable<TypedId> instruments,
            IEnumerable<TypedId> companies,
            string dateField,
            DateTime? dateFrom,
            DateTime? dateTo,
            string[] caKinds,
            string[] messageTypes)
        {
            var filterParts = new List<string>();

            if (dateField.Is())
            {
                if (dateFrom.HasValue)
                {
                    // Bounds are marked Local, so the O format writes them with the local offset
                    // between the # signs.
                    var value = DateTime.SpecifyKind(dateFrom.Value, DateTimeKind.Local);
                    filterParts.Add($"{dateField} >= #{value:O}#");
                }

                if (dateTo.HasValue)
                {
                    // The upper bound moves to the last millisecond of the To day: a To of day D
                    // at midnight becomes D 23:59:59.999, so that whole day is included.
                    var value = DateTime.SpecifyKind(dateTo.Value.AddDays(1).AddMilliseconds(-1), DateTimeKind.Local);
                    filterParts.Add($"{dateField} <= #{value:O}#");
                }
            }

            // Kind and message-type clauses are added only when values exist; otherwise the filter
            // holds just the date clauses.
            if (caKinds.HasAny())
            {
                filterParts.Add(caKinds.CreateInFilter("Act_code", true));
            }
            if (messageTypes.HasAny())
            {
                filterParts.Add(messageTypes.CreateInFilter("Msg_type", true));
            }

            return new ActionsRequest
            {
                pageSize = 1000,
                filter = filterParts.Join(" AND "),
                instruments = instruments.GetIds(),
                companies = companies.GetIds()
            };
        }

        /// <summary>
        /// Turns the user's message-type codes into values from the Msg_type field's value list. It
        /// returns null, so no message-type filter is applied, when nothing is selected or the
        /// field or its cache is unavailable.
        /// </summary>
        private string[] GetMessageTypes(IEnumerable<CAFields> caFields, IEnumerable<string> messageTypes)
        {
            if (messageTypes.HasNothing())
            {
                return null;
            }

            var caTypesField = caFields.FirstOrDefault(f => f.Code.EqualsInvariant("Msg_type"));

            VeryLightCache<ActionFieldValue>? actionsCache = 
                caTypesField == null ? null : SimpleCacheFactory.CreateCorpActionsMsgTypesCache(caTypesField.Values);

            if (actionsCache == null)
            {
                _logger.Warn("Не удалось получить справочник типов сообщений");
                return null;
            }

            IEnumerable<TypedId> typedIds = messageTypes.ToTypedIds();

            // Unknown codes are only logged while at least one code is valid; if none are valid,
            // the update stops with an exception.
            var (found, nonFound) = actionsCache.FindItems(typedIds);

            if (nonFound.HasAny())
            {
                var msg = "Указаны некорректные типы сообщений: " + nonFound.Keys.ToCommaDelimitedText();
                if (found.HasAny())
                {
                    _logger.Warn(msg);
                }
                else
                {
                    throw new Exception(msg);
                }
            }

            return found.Values.Select(v => v.Value).ToArray();
        }

        /// <summary>
        /// Maps an English or Russian date label, compared in upper case, to an API field name; the
        /// EVENT_DATE and EVENT_EFFDATE labels both map to Event_EffDate. A null or empty label
        /// throws with a different message than an unknown label.
        /// </summary>
        private static string GetDateField(string dateField)
        {
            switch (dateField?.ToUpper())
            {
                case "ACT_DATE":
                case "ДАТА КД": return "Act_date";

                case "UPDATE_DATE":
                case "ДАТА ОБНОВЛЕНИЯ": return "Update_date";

                case "EVENT_EFFDATE":
                case "ДАТА ВСТУПЛЕНИЯ СОБЫТИЯ В СИЛУ":
                case "EVENT_DATE":
                case "ДАТА СОБЫТИЯ": return "Event_EffDate";

                case null:
                case "": throw new Exception("Не указано значение \"Поле даты\"");
                default: throw new Exception("Указано некорректное значение \"Поле даты\"");
            }
        }
    }
}
