/*
 * Passes when a value parses as a non-empty object array, either directly or, for an
 * IValueAddress, after reading the value it points to.
 */
using RennoTra.Models;
using System;

namespace RennoTra.Providers.ControlValidators
{
    class NotEmptyArrayValidator : INotEmptyArrayValidator
    {
        public bool TryValidate(object value, out string errMesage)
        {
            // Set first so that every false return carries it; it is cleared only on success.
            errMesage = "Не задано ни одно значение";

            if (value == null) return false;

            if (global::Common.BaseParamsParser.TryParse<Object[]>(value, out var arr) && arr.Length > 0)
            {
                errMesage = null;
                return true;
            }

            // The address is read only when the direct parse fails or yields an empty array.
            if (value is IValueAddress valAddress)
            {
                value = valAddress.GetValue();

                if (value == null) return false;

                if (global::Common.BaseParamsParser.TryParse<object[]>(value, out arr) && arr.Length > 0)
                {
                    errMesage = null;
                    return true;
                }
            }

            return false;
        }
    }
}
