/*
 * Carries VaR request settings as ExcelInvokeParams; LastKnownData defaults to true and ModelID
 * may be null, while the other properties start at their type defaults.
 */
using System;
using Common;

namespace RennoTra.Providers
{
    public class VaRDataRequest : ExcelInvokeParams
    {
        public string ID { get; set; }

        public DateTime Date { get; set; }

        public double Alpha { get; set; }

        public bool LastKnownData { get; set; } = true;

        public int TVar { get; set; }

        public bool CURrisk { get; set; }

        public string[] Fields { get; set; }

        public long? ModelID { get; set; }
    }
}
