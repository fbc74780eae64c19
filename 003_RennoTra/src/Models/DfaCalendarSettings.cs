/*
 * Holds the parameters for the DFA calendar: instrument ids that INotEmptyArrayValidator checks as
 * a non-empty array, event types, a show-defaults flag and a date range. Event types are filled by
 * IDfaCalendarEventTypesInitializer and checked by IDfaCalendarEventTypesValidator. They default
 * to the three codes MTY, CPN and CALL. The flag starts false.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды DFA-календарь
    /// </summary>
    public class DfaCalendarSettings : BaseUniversalSettings, IDateFromToRef
    {
        /// <summary>
        /// Инструменты
        /// </summary>
        [ControlValidator(typeof(INotEmptyArrayValidator))]
        [ControlTab(ControlType.ObjectRefEditDfaInstr)]
        [Description("Инструменты")]
        public ValueAddress<TypedId[]> InstrumentTypedIds { get; set; } = new ValueAddress<TypedId[]>();

        /// <summary>
        /// Типы событий
        /// </summary>
        [Description("Типы событий")]
        [ControlType(ControlType.CheckListRef)]
        [ControlInitializer(typeof(IDfaCalendarEventTypesInitializer))]
        [ControlValidator(typeof(IDfaCalendarEventTypesValidator))]
        public ValueAddress<string[]> EventTypes { get; set; } = new ValueAddress<string[]>(new [] { "MTY", "CPN", "CALL" });

        /// <summary>
        /// Показывать дефолты
        /// </summary>
        [Description("Показывать дефолты")]
        public ValueAddress<bool> IsShowDefault { get; set; } = new ValueAddress<bool>();

        /// <summary>
        /// These implement IDateFromToRef and have no Description attribute. Both are created on
        /// construction as empty wrappers, so they are non-null but hold no date.
        /// </summary>
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
    }
}
