/*
 * Edits ArchiveHistorySettings in a nonmodal form. The constructor fills the column list and the
 * sort-field, step and direction combos, and routes OK to TryValidate with GetSettings,
 * CheckSettings and OnSuccess. InitForm binds every editor to the worksheet, loads the settings
 * into the editors, then shows the form. GetSettings rebuilds a settings object from the editors.
 * CheckSettings tests it in a fixed order and stops at the first failure, showing a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using DataHubAdapter;

using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;

namespace RennoTra.Forms {
    public partial class ArchiveHistorySettingsForm : BaseNonmodalForm
        , INonModalForm<ArchiveHistorySettings>
        , IArchiveHistorySettingsForm {

        /// <summary>
        /// Property names of IRequestedCode; their codes are left out of the sortable fields.
        /// </summary>
        private static readonly HashSet<string> _requestedFields = typeof(IRequestedCode).GetPropertyNames().ToHashSetInvariant();
        private readonly IHistoryProvider _historyProvider;

        /// <summary>
        /// History field codes not in _requestedFields, in ascending order. Used both as the
        /// sort-field choices and in that field's warning text. Example: codes "b", "a", "c" with
        /// "c" requested give ["a", "b"].
        /// </summary>
        private readonly String[] _availableFields;
        public Action<ArchiveHistorySettings, object> OnSuccess { get; set; }
        public Action ExchangeTree { get; set; }
        public Action MoexBoards { get; set; }

        public ArchiveHistorySettingsForm(IEfirContainer requirements, ICompaniesCache companiesCache
            , IUniversalFieldsProvider fieldsProvider
            , IRatingsProvider ratingsProvider, IRatingComProvider ratingComProvider, IHistoryProvider historyProvider) : base(requirements) {

            InitializeComponent();

            // OnSuccess is read when OK fires, not when the lambda is created, so it may be
            // assigned after construction.
            okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);

            columnsControl1.FieldsProvider = fieldsProvider;
            _historyProvider = historyProvider;

            // The column editor gets every field, but the sort combo gets only the filtered codes.
            var allFields = fieldsProvider.GetFields<HistoryFullFieldsEx>();
            _availableFields = allFields.Where(v => !_requestedFields.Contains(v.Code))
                .Select(v => v.Code).OrderBy(v => v).ToArray();
            columnsControl1.SetFields(allFields);
            crSortField.SetValues(_availableFields);
            crSortDirection.SetEnumValues<SortDirection>(false);
            crStep.SetEnumValues<HistoryStep>(false);


            // Each link does nothing until its ExchangeTree or MoexBoards action is assigned.
            llExchangeTree.LinkClicked += (s, e) => ExchangeTree?.Invoke();
            llMoexBoads.LinkClicked += (s, e) => MoexBoards?.Invoke();
        }

        public void InitForm(ArchiveHistorySettings settings, Object worksheet) {
            // Every editor is given the worksheet before ApplySettings loads values into it.
            CommonFunc.SetWorksheet(new IWorksheet[] { trInstrument, trTradeSite
                , crSortDirection, crStep, crSortField, chrOfficial, trMaxRecords, dateFromToRef1
                , columnsControl1, outputRefEdit1 }, worksheet);

            ApplySettings(settings);
            ShowForm(worksheet);
        }


        /// <summary>
        /// A null settings object leaves the editors as they are.
        /// </summary>
        private void ApplySettings(ArchiveHistorySettings settings) {
            if (settings == null)
                return;

            dateFromToRef1.Settings = settings;
            columnsControl1.Settings = settings;
            outputRefEdit1.Settings = settings;

            // Each null property is replaced with an empty ValueAddress, so no editor is handed
            // null.
            trInstrument.Value = settings.Instrument ?? new ValueAddress<TypedId>();
            crStep.Value = settings.Step ?? new ValueAddress<HistoryStep>();
            crSortField.Value = settings.SortField ?? new ValueAddress<String>();
            crSortDirection.Value = settings.SortDirection ?? new ValueAddress<SortDirection>();
            chrOfficial.Value = settings.Official ?? new ValueAddress<Boolean>();
            trMaxRecords.Value = settings.RowsCount ?? new ValueAddress<Int32?>();
            trTradeSite.Value = settings.TradeSite ?? new ValueAddress<String>();
        }

        public ArchiveHistorySettings GetSettings() {
            // The output, columns and date editors' settings are merged first. The cast throws
            // InvalidCastException if the merged object is not an ArchiveHistorySettings.
            var settings = (ArchiveHistorySettings)CommonFunc.CombineSettings<IOutput>(outputRefEdit1.Settings
                , columnsControl1.Settings, dateFromToRef1.Settings);

            // Each `as` cast yields null when the editor holds a value of another type. Official
            // is assigned without a cast.
            settings.Instrument = trInstrument.Value as ValueAddress<TypedId>;
            settings.Step = crStep.Value as ValueAddress<HistoryStep>;
            settings.Official = chrOfficial.Value;
            settings.TradeSite = trTradeSite.Value as ValueAddress<String>;
            settings.RowsCount = trMaxRecords.Value as ValueAddress<Int32?>;
            settings.SortField = crSortField.Value as ValueAddress<String>;
            settings.SortDirection = crSortDirection.Value as ValueAddress<SortDirection>;

            return settings;
        }

        public Boolean CheckSettings(ArchiveHistorySettings settings) {
            // The date range is checked first. Its error text comes from the validator, and the
            // tab is not reselected for it.
            if (!SettingsValidator.TryValidateDateFromTo(settings, out var fromToErrorMessage)) {
                ShowWarning(fromToErrorMessage);
                return false;
            }

            if (!crStep.IsValueCorrect()) {
                ShowWarning($"Задано некорректное значение в настройке \"Шаг\". Доступные значения: {CommonFunc.GetEnumNamesText<HistoryStep>()}");
                settingsTabPage.Select();
                return false;
            }

            if (!crSortDirection.IsValueCorrect()) {
                ShowWarning($"Задано некорректное значение в настройке \"Направление сортировки\". Доступные значения: {CommonFunc.GetEnumNamesText<SortDirection>()}");
                settingsTabPage.Select();
                return false;
            }

            if (!crSortField.IsValueCorrect()) {
                ShowWarning($"Задано некорректное значение в настройке \"Поле сортировки\". Доступные значения: {_availableFields.ToCommaDelimitedText()}");
                settingsTabPage.Select();
                return false;
            }

            // The asynchronous board check runs on the thread pool, and .Result blocks this call
            // until it finishes. A thrown exception surfaces wrapped in an AggregateException.
            var board = Task.Run(async () => await _historyProvider.ValidateBoardAsync(settings.TradeSite.Value)).Result;
            if (!board) {
                ShowWarning("Задано некорректное значение в настройке \"Торговая площадка\". Доступные значения см. в командах \"Торговые площадки\" (поле id) и \"Площадки, рынки и режимы торгов\" (поле BOARDID)");
                settingsTabPage.Select();
                return false;
            }

            // The || short-circuits, so RowsCount.Value is read only after the editor reports a
            // correct value. An entry of 0 or -5 is rejected here.
            if (!trMaxRecords.IsValueCorrect() || settings.RowsCount.Value <= 0) {
                ShowWarning("Задано некорректное значение в настройке \"Максимальное кол-во записей\". Значение должно быть целым числом больше нуля");
                settingsTabPage.Select();
                return false;
            }

            if (!chrOfficial.IsValueCorrect()) {
                ShowWarning("Задано некорректное значение в настройке \"Официальные итоги\". Значение должно иметь булевый тип");
                settingsTabPage.Select();
                return false;
            }

            // Runs last; the instrument is looked up in the trading instruments cache.
            var valid = _historyProvider.ValidateInstrument(settings.Instrument.Value
                , out var instId, out var secid, out var tsid);
            // False when the instrument lookup fails. This check comes last, after every other
            // check has passed.
            if (!valid) {
                ShowWarning("Задано некорректное значение в настройке \"Инструмент\". Инструмент не найден");
                settingsTabPage.Select();
                return false;
            }

            // True only when every check above has passed.
            return true;
        }

    }
}
