/*
 * Holds the inputs of a ratings query for one ISIN on a given date: which bond and company
 * ratings, company roles and fields to return, and table output options.
 */
using System;

namespace RennoTra.Providers
{
    public class InstrumentRatingsRequest : global::Common.ExcelInvokeParams, IRatingsRequest
    {
        public InstrumentRatingsRequest()
        {
        }
        public string Isin { get;  set; }

        public DateTime Date { get; set; }

        public string[] BondRatings { get; set; }
        public string[] CompanyRatings { get; set; }
        public CompanyFlags CompanyFlags { get; set; }
        public string[] RatingFields { get; set; }
        public bool AutoClear { get; set; }
        public global::Common.TableExtensions.ShowHeader ShowHeader { get; set; }
    }
}
