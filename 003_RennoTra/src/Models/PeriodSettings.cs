/*
 * Settings that carry only a from/to date range. Both holders start non-null so that
 * SettingsValidator can read them directly.
 */
using System;

namespace RennoTra.Models
{    
    public class PeriodSettings : BaseSettings, IDateFromToRef
    {
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
    }
}
