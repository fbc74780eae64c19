using System;
using System.Linq;
using RennoTra.Models;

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
            ValidateSettings = settings => (true, null, null);
        }

        public new void InitForm(ICommandSettings settings, object worksheet)
        {
            _settings = (T)settings;
            FieldsType = FieldsType ?? (settings as IFieldsSettings)?.CommandTypes.DependentCommand?.BaseType?.GetGenericArguments().FirstOrDefault();
            base.InitForm(settings, worksheet);
        }

        bool INonModalForm<T>.CheckSettings(T settings) => settings != null;

        Action<T, object> INonModalForm<T>.OnSuccess
        {
            get => _onSuccess;
            set
            {
                _onSuccess = value;
                OnSuccess = value == null ? null : (Action<ICommandSettings, object>)((settings, worksheet) => value((T)settings, worksheet));
            }
        }

        T INonModalForm<T>.GetSettings() => _settings;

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

        public Action ShowFieldsDictionary { get => FieldsCommand; set => FieldsCommand = value; }

        public MSFOReportType ReportType => ((INonModalForm<MSFOReportSettings>)this).GetSettings()?.ReportType ?? default;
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
    }
}
