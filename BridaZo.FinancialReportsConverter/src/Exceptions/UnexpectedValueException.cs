using System;

namespace BridaZo.FinancialReportsConverter.Exceptions
{
    /// <summary>
    /// A cell holds a value the parser does not accept.
    /// </summary>
    public class UnexpectedValueException : Exception
    {
        public UnexpectedValueException(string message) : base(message)
        {
        }
    }
}
