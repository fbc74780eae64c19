/*
 * Contract for controls that expose a read-only ISettingValidator and a bool address check.
 */
using RennoTra.Models;

namespace RennoTra.UI
{
    interface IControlWithValidator
    {
        ISettingValidator Validator { get; }
        bool IsAddressCorrect();
    }
}
