/*
 * Carries the parameters of an aggregated instrument ratings request as an ExcelInvokeParams
 * subtype, with only settable properties and no logic.
 */
using Common;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using System;

namespace RennoTra.EfirFunctions.Rating
{
    internal class InstrumentRatingsAggregatedRequest : ExcelInvokeParams
    {
        public string[] Ids { get; set; }
        public DateTime Date { get; set; }
        public string[] Entities { get; set; }
        public MinMaxAggregationMethod AggType { get; set; }
        /// <summary>
        /// This is a plain string; the static UsingType class declares constants for it such as RUS
        /// and BIG3.
        /// </summary>
        public string UsingType { get; set; }
        public string PriorityRa { get; set; }
        public Models.Language Lang { get; set; }
        public ShowCompanyName CompanyName { get; set; }
        public string[] Scale { get; set; }
        public string CompanyNameString { get; set; }
    }
}
