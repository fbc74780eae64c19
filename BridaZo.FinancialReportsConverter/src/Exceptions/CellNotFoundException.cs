using System;

namespace BridaZo.FinancialReportsConverter.Exceptions
{
    /// <summary>
    /// A cell the parser looks for is not on the sheet.
    /// </summary>
    public class CellNotFoundException : Exception
    {
        public CellNotFoundException(string message) : base(message)
        {
        }
    }
}
