/*
 * Date options row given a settable FintoolId and requested-code fields. GetSecondaryId returns
 * FintoolId, which stays 0 unless the caller sets it.
 */
using Efir.DataHub.Models.Models.Bond;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class DateParamsTableFieldsEx : DateOptionsTableFields, IRequestedCode
    {
        [Description("Id инструмента")]
        public long FintoolId { get; set; }
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return FintoolId;
        }
    }
}
