/*
 * COM-visible contract for one derivative position: a read-write set of instrument fields and
 * sensitivities, plus methods to serialise it to JSON and read it back, set the period from two
 * dates and get a string from GetOptionBA.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("3E4D7038-76EA-4282-BA74-FC8CB103168B")]
    public interface IPositionReportData
    {
        string Isin { get; set; }

        int InstrumentType { get; set; }

        double Gamma { get; set; }

        double Vega { get; set; }

        double Sigma { get; set; }

        double SpotPrice { get; set; }

        int Contracts { get; set; }

        string CurrencyCode { get; set; }

        double Period { get; set; }

        string GetJSON();

        /// <summary>
        /// Returns a bool instead of throwing, so a caller can test whether the JSON text was
        /// accepted.
        /// </summary>
        bool TryParseJSON(string jsonValue);

        void SetPeriod(DateTime dateFrom, DateTime dateTo);

        string GetOptionBA();

        string BACurrencyCode { get; set; }

        int Underlyings { get; set; }

        string InstrumentCode { get; set; }

        double Delta { get; set; }

        double D1 { get; set; }

        double Strike { get; set; }

    }
}
