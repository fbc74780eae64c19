/*
 * Covenant info row enriched with issue details (nickname, ISIN, registration code, security type,
 * face currency, status) and requested-code fields. FintoolId is a non-nullable long set on the
 * row itself and returned as the secondary id, so a row whose FintoolId was never assigned reports
 * 0.
 */
using System.ComponentModel;
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.Models
{
    public class CovenantsInfoFieldsEx : CovenantsInfoFields, IRequestedCode
    {
        [Description("Краткое наименование")]
        public string NickName { get; set; }

        [Description("ISIN")]
        public string ISINcode { get; set; }
        
        [Description("Рег. номер")]
        public string RegCode { get; set; }
        
        [Description("Тип выпуска")]
        public string SecurityType { get; set; }

        [Description("Валюта номинала")]
        public string FaceFTName { get; set; }

        [Description("Состояние выпуска")]
        public string Status { get; set; }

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
