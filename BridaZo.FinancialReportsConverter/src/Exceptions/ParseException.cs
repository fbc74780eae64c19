using System;

namespace BridaZo.FinancialReportsConverter.Exceptions
{
    /// <summary>
    /// A cell's text cannot be read as the value it must hold.
    /// </summary>
    public class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }
}
