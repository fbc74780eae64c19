/*
 * Lazily turns an aggregated company ratings response into one fields record per company. Each
 * record takes the response's aggregation type and date, the company's identity, the first
 * reason's rating details, and then the scale values through AssignTo.
 */
using Efir.DataHub.Models.Models.Rating;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    public static class CompanyRatingsAggV2ResponseExtensions
    {
        public static IEnumerable<CompanyRatingsAggFields> ToCompanyRatingsAggFields(this CompanyRatingsAggV2Response ratings)
        {
            // A null response or a null company list yields an empty sequence instead of throwing.
            if (ratings?.companies is null) yield break;
            foreach (AggCompany company in ratings.companies)
            {
                // Only scales with a non-null reason list are searched, so a company without
                // reasons gets null id_rating, last and last_dt.
                AggReason agrReason = company.agg_scales.Where(scale => scale.agg_reasons != null).SelectMany(scale => scale.agg_reasons).FirstOrDefault();
                CompanyRatingsAggFields aggFields = new()
                {
                    agg_type = string.IsNullOrEmpty(ratings.agg_type) ? "MAX" : ratings.agg_type,
                    dt = ratings.dt,
                    company_name = company.company_name,
                    code = company.code,
                    code_type = company.code_type,
                    id_rating = agrReason?.id_rating, // 25.05.2021 при filterForModeration==null бывали ошибки "Object reference not set to an instance.... agg_reasons"!
                    last = agrReason?.last,
                    last_dt = agrReason?.last_dt
                }; 
                company.agg_scales.AssignTo(aggFields);
               yield return aggFields;
            }
        }
    }
}
