/*
 * Passes when the code array has any element; the error text is a fixed default or comes from the
 * constructor.
 */
using System;
using System.Linq;
using RennoTra.Models;
using System.Diagnostics.CodeAnalysis;

namespace RennoTra.Providers.ControlValidators
{
    class HasCodesValidator : IHasCodesValidator
    {
        private readonly string _errMsg;

        public HasCodesValidator()
        {
            _errMsg = "Коды не заданы";
        }

        public HasCodesValidator(string errMsg)
        {
            _errMsg = errMsg;
        }

        public bool TryValidate(System.TypedId[] value, out string errMesage)
        {
            // The message is set even on success, so callers must go by the return value.
            errMesage = _errMsg;
            return value.HasAny();
        }
    }
}
