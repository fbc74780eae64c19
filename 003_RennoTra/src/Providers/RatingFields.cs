/*
 * Holds rating data shapes and conversions: a row type for rating values, a filter that keeps
 * aggregatable scales, and a conversion of the aggregated v2 ratings response into flat
 * per-instrument fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Models;
using static RennoTra.Models.AggScalesExtensions;

namespace RennoTra.Providers
{
    /// <summary>
    /// Name and Role are read-only aliases of CodeName and CompanyRole.
    /// </summary>
    public class RatingValue : global::Common.RowExtensions.IExcelRow, Efir.DataHub.Models.Models.IFields
    {
        public string Name => CodeName;
        public string Role => CompanyRole;
        public string CodeName { get; set; }
        public string Last { get; set; }
        public string Outlook { get; set; }
        public string Change { get; set; }
        public System.DateTime? Time { get; set; }
        public string CompanyRole { get; set; }
        public string Agency { get; set; }
    }

    public static class ScaleFieldsExtensions
    {
        public static IEnumerable<Efir.DataHub.Models.Models.Rating.ScaleFields> GetAggregatable(this IEnumerable<Efir.DataHub.Models.Models.Rating.ScaleFields> scales)
        {
            // This method is not an iterator, so a null argument throws at the call, while the
            // returned filter runs lazily.
            if (scales == null)
                throw new System.ArgumentNullException(nameof(scales));
            // Only the exact, case-sensitive values "RU" and "BIG3" pass.
            return scales.Where(s => s.aggregation_type == "RU" || s.aggregation_type == "BIG3");
        }
    }

    static class SecurityRatingsAggV2ResponseExtensions
    {
        /// <summary>
        /// Yields one record per instrument, lazily, as the sequence is enumerated.
        /// </summary>
        public static IEnumerable<Efir.DataHub.Models.Models.Rating.SecurityRatingsAggFields> ToSecurityRatingsAggFields(this Efir.DataHub.Models.Models.Rating.SecurityRatingsAggV2Response ratings)
        {
            foreach (var instr in ratings.instruments)
            {
                // The first reason found across the scales supplies last, id_rating and last_dt;
                // if there is none, these default to null, 0 and DateTime.MinValue.
                var agg_reason = instr.agg_scales.Where(scale => scale.agg_reasons != null).SelectMany(scale => scale.agg_reasons).FirstOrDefault();
                var ds = new Efir.DataHub.Models.Models.Rating.SecurityRatingsAggFields
                {
                    agg_type = string.IsNullOrEmpty(ratings.agg_type) ? "MAX" : ratings.agg_type,
                    dt = ratings.dt,
                    last = agg_reason?.last,
                    id_rating = agg_reason?.id_rating ?? 0,
                    last_dt = agg_reason?.last_dt ?? System.DateTime.MinValue,
                    code = long.TryParse(instr.code, out var val) ? val : 0
                };
                // The per-scale values are copied onto the record before it is yielded.
                AggScalesExtensions.AssignTo(instr.agg_scales, ds);
                yield return ds;
            }
        }
    }
}
