/*
 * Instrument record with request-tracking fields. Its main column shows is_main as "да" or "нет",
 * and a null fintoolId gives secondary id 0.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
    public class TradingInstrumentsFieldsEx : InstrumentsFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string main { get { return is_main ? "да" : "нет"; } }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fintoolId ?? 0;
        }
    }
}
