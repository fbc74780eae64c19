/*
 * Defines the settings objects for calendar commands. CalendarsSettings combines output, header
 * and field options with date, event-type and other values, each held in a ValueAddress beside its
 * cell address. The bond and share subclasses differ only in the instrument type set by their
 * constructors, and the bond one adds a calculation date. CashFlowCalendarSettings has a separate
 * base, and its attributes name the initializers and validators for its controls. Implementing
 * IDateFromToRef lets the SettingsValidator date checks read both kinds of settings.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class CalendarsSettings : GenericAddressSettings, IOutput, IInstrumentsAddress, IFullHeader, IFieldsSettings, IDateFromToRef
    {
        /// <summary>
        /// How operation types are shown: names or codes.
        /// </summary>
        public enum DisplayMode
        {
            [Description("Названия")]
            Name,
            [Description("Коды")]
            Codes,

            /// <summary>
            /// Rus is an alias with the same underlying value as Name, so the two compare equal and
            /// cannot be told apart once stored.
            /// </summary>
            [Description("Названия")]
            Rus = Name,
        }

        public string[] SelectedFields { get; set; }

        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }

        [Description("Тип инструмента")]
        public FintoolType FinToolType { get; set; }
        
        [Description("Вид типов операций")]
        public DisplayMode ShowTypeOperation { get; set; }

        [Description("Показывать описания видов операций")]
        public bool ShowOpTypeDescription { get; set; }
        
        public string FirstCellAddress { get; set; }
        
        /// <summary>
        /// Nullable, so null can stand for an option that was never set, as distinct from false.
        /// </summary>
        public bool? NewSheet { get; set; }
        public bool? WithTooltips { get; set; }
        
        public HeaderTypes? HeaderType { get; set; }

        public HeaderCaseEnum? HeaderCase { get; set; }

        public string SelectedFieldsAddress { get; set; }
        
        /// <summary>
        /// Starts as an empty holder because TryValidateDateFromTo calls HasError on both date
        /// holders without a null check and would throw on null.
        /// </summary>
        [Description("Начальная дата")] 
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

        [Description("Конечная дата")] 
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();

        [Description("Тип даты")]
        public ValueAddress<TimeTableDateField> DateFieldValueAddress { get; set; } = new ValueAddress<TimeTableDateField>();
        
        [Description("Действие для неизвестных купонов")]
        public ValueAddress<UnknownCouponAction> UnknownCouponActionValueAddress { get; set; } = new ValueAddress<UnknownCouponAction>();
        
        [Description("Типы событий (список через запятую)")]
        public ValueAddress<string[]> EventTypesValueAddress { get; set; } = new ValueAddress<string[]>();
        
        /// <summary>
        /// Defaults to false here, whereas the cash-flow calendar's IsShowDefault starts as true.
        /// </summary>
        [Description("Показывать дефолты")]
        public ValueAddress<bool> ShowDefaultsValueAddress { get; set; } = new ValueAddress<bool>();
    }

    public class BondCalendarSettings : CalendarsSettings
    {
        /// <summary>
        /// The type is only set at construction; the setter stays public, so later code can still
        /// overwrite it.
        /// </summary>
        public BondCalendarSettings()
        {
            // Fixed to bonds; the bond calendar adds a calculation date.
            FinToolType = FintoolType.Bond;
        }

        [Description("Дата расчета")]
        public ValueAddress<DateTime?> CalcDateValueAddress { get; set; } = new ValueAddress<DateTime?>();
    }

    public class ShareCalendarSettings : CalendarsSettings
    {
        public ShareCalendarSettings()
        {
            // Fixed to shares.
            FinToolType = FintoolType.Share;
        }

        
    }

    public class CashFlowCalendarSettings : BaseUniversalSettings, IDateFromToRef
    {
        [Description("Дата актуальности")]
        public ValueAddress<DateTime?> CashFlowDateValueAddress { get; set; } = new ValueAddress<DateTime?>();

        [Description("Типы событий")]
        [ControlType(ControlType.CheckListRef)]
        [ControlInitializer(typeof(ICashFlowCalendarEventTypesInitializer))]
        [ControlValidator(typeof(ICashFlowCalendarEventTypesValidator))]
        public ValueAddress<string[]> EventTypes { get; set; } = CalendarEvents.CashFlowCalendar.GetValueAddress();

        [Description("Поле фильтрации")]
        [ControlInitializer(typeof(ICashFlowSortFieldInitializer))]
        [ControlType(ControlType.ComboRef)]
        public ValueAddress<string> SortField { get; set; } = "EventDate".GetValueAddress();

        [Description("Показывать дефолты")]
        public ValueAddress<bool> IsShowDefault { get; set; } = new ValueAddress<bool>(true);

        [Description("Использовать обнуление всех платежей после дефолта")]
        public ValueAddress<bool> ZeroPaymentAfterDefault { get; set; } = new ValueAddress<bool>();

        [ControlTab(ControlType.ObjectRefEditInstr)]
        [ControlValidator(typeof(INotEmptyArrayValidator))]
        [Description("Инструменты")]
        public ValueAddress<TypedId[]> Instruments { get; set; } = new ValueAddress<TypedId[]>();

        /// <summary>
        /// Needed by IDateFromToRef so the shared date validators apply.
        /// </summary>
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

        /// <summary>
        /// Like the start date, this is not null by default, so the error check in
        /// TryValidateDateFromTo can read it.
        /// </summary>
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
    }
}
