// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Indicator
{
    public class ConstituentFields : IFields
    {
        public long? index_fintoolid { get; set; }
        public decimal? weight { get; set; }
        public long? fintoolid { get; set; }
    }

    public class CurveRateValue
    {
        public decimal Term { get; set; }
        public decimal CurveRate { get; set; }
    }

    public class CurveRatesExtResponse
    {
        public IEnumerable<CurveRateValue> CurveRates { get; set; }
        public DateTime Date { get; set; }
        public QualityCriteriaModel QualityCriteria { get; set; }
    }

    public class ListFields : IFields
    {
        public string status { get; set; }
        public string isincode { get; set; }
        public string indicatortype { get; set; }
        public string indicatorkind { get; set; }
        public long? fintoolid { get; set; }
        public long? id_iss { get; set; }
        public string enickname { get; set; }
        public string faceftname { get; set; }
        public string country { get; set; }
        public string fullname { get; set; }
        public string nickname { get; set; }
    }

    public class QualityCriteriaModel
    {
        public decimal? MAE { get; set; }
        public decimal? MSE { get; set; }
        public decimal? R2 { get; set; }
        public decimal? RMSE { get; set; }
    }

    public class RiskFreeFields : IFields
    {
        public DateTime Date { get; set; }
        public string CurveCode { get; set; }
        public decimal Term { get; set; }
        public decimal CurveRate { get; set; }
    }
}
