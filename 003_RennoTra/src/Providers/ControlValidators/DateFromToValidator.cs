/*
 * Adapts the date-range check to IDateFromToValidator by handing all the work to
 * SettingsValidator.TryValidateDateFromTo.
 */
using RennoTra.Models;
using System.Diagnostics.CodeAnalysis;

namespace RennoTra.Providers.ControlValidators
{
    class DateFromToValidator : IDateFromToValidator
    {
        public bool TryValidate(IDateFromToRef value, out string errMesage) =>
            SettingsValidator.TryValidateDateFromTo(value, out errMesage);
    }
}
