/*
 * Company PD row that adds requested-code fields and a nullable FininstId; GetSecondaryId returns
 * FininstId, or 0 when it is null. ICompanyInfo is implemented explicitly, and each member reads
 * and writes the base property of the same name. Callers that use the interface therefore share
 * storage with the inherited fields.
 */
using Efir.DataHub.Models.Models.Scoring;

namespace RennoTra.Models
{
    public class CompanyPDFieldsEx : CompanyPDFields, ICompanyInfo, IRequestedWithId, IRequestedCode
    {
        /// <summary>
        /// FininstId is declared here rather than inherited, so whoever builds the row must set it;
        /// otherwise the secondary id is 0.
        /// </summary>
        public long? FininstId { get; set; }
        public bool IsEmpty { get; set; }
        
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return FininstId ?? 0;
        }

        #region Interfaces
        string ICompanyInfo.company_shortname
        {
            get => base.company_shortname;
            set => base.company_shortname = value;
        }
        long? ICompanyInfo.company_sparkid
        {
            get => base.company_sparkid;
            set => base.company_sparkid = value;
        }
        string ICompanyInfo.company_inn
        {
            get => base.company_inn;
            set => base.company_inn = value;
        }
        string ICompanyInfo.company_ogrn
        {
            get => base.company_ogrn;
            set => base.company_ogrn = value;
        }
        #endregion
    }
}
