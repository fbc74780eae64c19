/*
 * Extends listing rows with identification fields and request tracking. The base class keys rows
 * by fintoolid. The trading variant keys them by id_iss.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
    [ExcludeFields("id_fintool")] 
    public class FintoolListingFieldsEx: FintoolListingFields, IRequestedCode
    {
        public string isin { get; set; }
        public string nickName { get; set; }
        public string exchangeName { get; set; }
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        /// <summary>
        /// Virtual, so the trading subclass can swap the key. A null fintoolid becomes 0.
        /// </summary>
        public virtual long GetSecondaryId()
        {
            return fintoolid ?? 0;
        }
    }

    public class FintoolListingFieldsTradingEx : FintoolListingFieldsEx
    {
        public override long GetSecondaryId()
        {
            // For example, fintoolid 5 with a null id_iss gives 5 from the base class but 0 here.
            return id_iss ?? 0;
        }
    }
}
