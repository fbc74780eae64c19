/*
 * Adapts the attribute-driven UniversalNonmodalForm to the typed INonModalForm<T> contract, and
 * declares one concrete form per settings type. The generic base keeps the typed settings object
 * and callback, and wraps the typed OnSuccess in an untyped one that casts back to T. When no
 * fields type was set, it takes one from the settings' dependent command. Several subclasses
 * declare their own InitForm with new. Some change the settings before the base builds the form;
 * MsfoReportSettingsForm instead changes the controls after the form is built.
 */
using System;
using System.Linq;
using RennoTra.Models;
using RennoTra.UI;
using RennoTra.UI.MethodExecutionConfigForm;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек T, построенная по атрибутам настроек (UniversalNonmodalForm), для команд, которые
    /// открывают INonModalForm&lt;T&gt;. Тип полей берется из команды справочника полей (CommandTypes.DependentCommand),
    /// как в BaseUniversalFormCommand; типизированные члены INonModalForm&lt;T&gt; передаются в члены UniversalNonmodalForm.
    /// </summary>
    public abstract class UniversalSettingsForm<T> : UniversalNonmodalForm, INonModalForm<T> where T : ICommandSettings
    {
        private T _settings;
        private Action<T, object> _onSuccess;

        protected UniversalSettingsForm(IEfirContainer requirements) : base(requirements)
        {
            // Validation is off by default: every settings object gets the result (true, null,
            // null).
            ValidateSettings = settings => (true, null, null);
        }

        public new void InitForm(ICommandSettings settings, object worksheet)
        {
            // Settings of another type make the cast throw InvalidCastException. The stored object
            // is the one GetSettings returns later.
            _settings = (T)settings;
            // A fields type that is already set is kept. Otherwise FieldsOf walks up from the
            // dependent command's base type to its first generic type and takes that type's first
            // argument. The result is null when the settings are not IFieldsSettings or name no
            // dependent command.
            FieldsType = FieldsType ?? FieldsOf((settings as IFieldsSettings)?.CommandTypes.DependentCommand?.BaseType);
            base.InitForm(settings, worksheet);
        }

        /// <summary>The fields type of a fields command: the argument of its first generic base (BaseFieldsCommand&lt;X&gt;).</summary>
        private static Type FieldsOf(Type type) => type == null || type.IsGenericType ? type?.GetGenericArguments().FirstOrDefault() : FieldsOf(type.BaseType);

        /// <summary>
        /// Any non-null settings object is accepted.
        /// </summary>
        bool INonModalForm<T>.CheckSettings(T settings) => settings != null;

        Action<T, object> INonModalForm<T>.OnSuccess
        {
            get => _onSuccess;
            set
            {
                _onSuccess = value;
                // The typed callback is wrapped so the base form can call it with
                // ICommandSettings, and the settings are cast back to T. Setting null clears both
                // callbacks.
                OnSuccess = value == null ? null : (Action<ICommandSettings, object>)((settings, worksheet) => value((T)settings, worksheet));
            }
        }

        /// <summary>
        /// Returns the object given to InitForm, or null before InitForm has been called.
        /// </summary>
        T INonModalForm<T>.GetSettings() => _settings;

        /// <summary>
        /// Casting the dynamic worksheet to object lets the call bind at compile time to the
        /// untyped InitForm.
        /// </summary>
        void INonModalForm<T>.InitForm(T settings, dynamic worksheet) => InitForm(settings, (object)worksheet);
    }

    public class CalendarsSettingsForm : UniversalSettingsForm<CalendarsSettings>, ICalendarsSettingsForm
    {
        public CalendarsSettingsForm(IEfirContainer requirements) : base(requirements) { }
    }

    public class HolidaySettingsForm : UniversalSettingsForm<HolidaysSettings>, IHolidaySettingsForm
    {
        public HolidaySettingsForm(IEfirContainer requirements) : base(requirements) { }
    }

    public class RatingActionsSettingsForm : UniversalSettingsForm<RatingActionsSettings>, IRatingActionsSettingsForm
    {
        public RatingActionsSettingsForm(IEfirContainer requirements) : base(requirements) { }

        /// <summary>
        /// "Действия для": actions for all objects, unless the settings give it.
        /// </summary>
        public new void InitForm(ICommandSettings settings, object worksheet)
        {
            // The change from Unset to All is made in the caller's own settings object, before the
            // form is built.
            var ratingActions = (RatingActionsSettings)settings;
            if (ratingActions.RatingObjType == RatingObjType.Unset)
                ratingActions.RatingObjType = RatingObjType.All;
            base.InitForm(settings, worksheet);
        }
    }

    public class MultiHistorySettingsFormEx : UniversalSettingsForm<MultiHistorySettings>, IMultiHistorySettingsFormEx
    {
        public MultiHistorySettingsFormEx(IEfirContainer requirements) : base(requirements) { }
    }

    public class FinancialInstrumentsPricesForm : UniversalSettingsForm<RUPriceSettings>, IFinancialInstrumentsPricesForm
    {
        public FinancialInstrumentsPricesForm(IEfirContainer requirements) : base(requirements) { }
    }

    public class MsfoReportSettingsForm : UniversalSettingsForm<MSFOReportSettings>, IMsfoReportSettingsForm
    {
        public MsfoReportSettingsForm(IEfirContainer requirements) : base(requirements) { }

        /// <summary>
        /// This is the base form's FieldsCommand under another name, so setting either sets both.
        /// </summary>
        public Action ShowFieldsDictionary { get => FieldsCommand; set => FieldsCommand = value; }

        /// <summary>
        /// Before InitForm there are no settings, and the type is the enum's default value.
        /// </summary>
        public MSFOReportType ReportType => ((INonModalForm<MSFOReportSettings>)this).GetSettings()?.ReportType ?? default;

        /// <summary>
        /// "Тип отчета": a list of the types takes the place of the general tab's editor, and the chosen type goes
        /// straight into the settings (the fields dictionary opens by it).
        /// </summary>
        public new void InitForm(ICommandSettings settings, object worksheet)
        {
            // The base has to build the controls first. The editor it generated for ReportType is
            // then found by its control name, which equals the property name. Single throws when
            // no control, or more than one, has that name.
            base.InitForm(settings, worksheet);
            var msfo = (MSFOReportSettings)settings;
            var label = Controls.Find(nameof(MSFOReportSettings.ReportType), true).Single();
            var table = (System.Windows.Forms.TableLayoutPanel)label.Parent;
            var cell = table.GetPositionFromControl(label);
            var combo = new System.Windows.Forms.ComboBox { DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList }.ApplyDefaults(label.Name);
            // The items are the enum values themselves, so SelectedItem can be set and read as
            // MSFOReportType.
            combo.FillCombo<MSFOReportType>((type, _) => type);
            combo.SelectedItem = msfo.ReportType;
            combo.SelectedIndexChanged += (s, a) => msfo.ReportType = (MSFOReportType)combo.SelectedItem;
            // Removing the editor first frees its cell, and the combo then takes the same column
            // and row.
            table.Controls.Remove(label);
            table.Controls.Add(combo, cell.Column, cell.Row);
        }
    }

    public class MsfoReportsListSettingsForm : UniversalSettingsForm<MsfoReportsListSettings>, IMsfoReportsListSettingsForm
    {
        public MsfoReportsListSettingsForm(IEfirContainer requirements) : base(requirements) { }
    }

    public class CompanyGroupChainsSettingsForm : UniversalSettingsForm<CompanyGroupChainsSettings>, ICompanyGroupChainsSettingsForm
    {
        public CompanyGroupChainsSettingsForm(IEfirContainer requirements) : base(requirements) { }
    }

    public class MarketActivitySettingsForm : UniversalSettingsForm<MarketActivitySettings>, IMarketActivitySettingsForm
    {
        public MarketActivitySettingsForm(IEfirContainer requirements) : base(requirements) { }

        /// <summary>
        /// Отчет строится по всем площадкам и периодам конфигурации отчета, которые не заданы в настройках; период
        /// отсчитывается от даты отчета на каждой площадке своим числом календарных дней.
        /// </summary>
        public new void InitForm(ICommandSettings settings, object worksheet)
        {
            var marketActivity = (MarketActivitySettings)settings;
            // The report configuration supplies the sites and periods. A selection the settings
            // leave null is filled with every configured id, while an existing selection, even an
            // empty one, is kept.
            var config = EfirContainer.Resolve<Providers.IResourceFieldsProvider>().GetObject<MarketActivityReportConfig>();
            marketActivity.SelectedSites ??= config.TradingSites.Select(v => v.Id).ToArray();
            marketActivity.SelectedPeriods ??= config.Periods.Select(v => v.Id).ToArray();
            if (marketActivity.CalendarDays == null)
            {
                // The table has one row per site and one column per period, and each cell gets
                // that period's Days for every site. For example, 2 sites and periods of 1, 7 and
                // 30 days give {1, 7, 30} in both rows.
                marketActivity.CalendarDays = new int[config.TradingSites.Length, config.Periods.Length];
                for (var site = 0; site < config.TradingSites.Length; site++)
                    for (var period = 0; period < config.Periods.Length; period++)
                        marketActivity.CalendarDays[site, period] = config.Periods[period].Days;
            }
            // The settings are completed before the base builds the form, so its editors show the
            // filled values.
            base.InitForm(settings, worksheet);
        }
    }
}
