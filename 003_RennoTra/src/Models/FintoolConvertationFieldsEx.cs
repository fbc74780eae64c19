/*
 * Adds request-tracking fields to fintool conversion rows and keys them by fintoolid, with 0 when
 * it is null.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Info;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class FintoolConvertationFieldsEx: FintoolConvertationFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        [Description("Код исходного выпуска")]
        public new string code { get; set; }

        [Description("Код выпуска, в который произошла конвертация")]
        public new string code_alter { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fintoolid ?? 0;
        }
    }
}
