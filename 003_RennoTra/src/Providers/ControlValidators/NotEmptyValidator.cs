/*
 * Rejects only null and the empty string; whitespace strings and any other non-null object pass.
 */
using RennoTra.Models;

namespace RennoTra.Providers.ControlValidators
{
    class NotEmptyValidator : INotEmptyValidator
    {
        public bool TryValidate(object value, out string errMesage)
        {
            errMesage = "Не указано значение";

            if (value == null || value is string strValue && strValue.Length == 0) return false;

            errMesage = null;
            return true;
        }
    }
}
