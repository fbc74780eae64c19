/*
 * Currency rate history row with added CurFrom and CurTo strings for the currency pair.
 */
using Efir.DataHub.Models.Models.Archive;

namespace RennoTra.Models
{
    public class CurrencyRateHistoryFieldsEx : CurrencyRateHistoryFields
    {       
        public string CurFrom { get; set; }
        public string CurTo { get; set; }
    }
}
