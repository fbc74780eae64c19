/*
 * Implements IErrorMessage as a plain holder for a settable ErrorMsg string.
 */
using ExcelDna.Integration;

namespace Common
{
    public class ErrorMessage : IErrorMessage
    {
        public string ErrorMsg { get; set; }
    }
}
