/*
 * A missing value passes, and a given value must be above zero, so 0 and -3 fail.
 */
using RennoTra.Models;

namespace RennoTra.Providers.ControlValidators
{
    class PositiveNumberValidator : IPositiveNumberValidator
    {
        public bool TryValidate(int? value, out string errMesage)
        {
            errMesage = null;

            if (!value.HasValue || value > 0) return true;

            errMesage = "Значение должно быть целым числом больше нуля";
            return false;
        }
    }
}
