/*
 * Checks that a selection of calendar event types is non-empty and that every entry belongs to the
 * allowed set a derived class passes in, matched ignoring case.
 */
using RennoTra.Models;
using System.Linq;

namespace RennoTra.Providers.ControlValidators
{
    abstract class BaseCalendarEventTypesValidator
    {
        private readonly string[] _eventTypes;

        public BaseCalendarEventTypesValidator(string[] eventTypes) => _eventTypes = eventTypes;

        public bool TryValidate(string[] value, out string errMesage)
        {
            if (value.HasNothing())
            {
                errMesage = "Не выбраны типы событий";
                return false;
            }

            // Except also removes duplicates, so a repeated invalid type appears only once in the
            // message.
            var incorrectValues = value.Except(_eventTypes, System.StringComparer.InvariantCultureIgnoreCase);

            if (incorrectValues.Any())
            {
                errMesage = "Указаны некорректные типы событий: " + incorrectValues.ToCommaDelimitedText();
                return false;
            }

            errMesage = null;
            return true;
        }
    }
}
