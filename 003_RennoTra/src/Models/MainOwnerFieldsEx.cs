/*
 * Exposes four company fields of the main owner through ICompanyInfo. Each forwards to the base
 * member, so there is no separate storage.
 */
using Efir.DataHub.Models.Models.Scoring;

namespace RennoTra.Models
{
    public class MainOwnerFieldsEx : MainOwnerFields, ICompanyInfo
    {
        string ICompanyInfo.company_shortname { get => base.company_shortname; set => base.company_shortname = value; }
        long? ICompanyInfo.company_sparkid { get => base.company_sparkid; set => base.company_sparkid = value; }
        string ICompanyInfo.company_inn { get => base.company_inn; set => base.company_inn = value; }
        string ICompanyInfo.company_ogrn { get => base.company_ogrn; set => base.company_ogrn = value; }
    }
}
