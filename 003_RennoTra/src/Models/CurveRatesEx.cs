/*
 * One yield curve point holding the data date, the term in years and the rate value, built on
 * QualityCriteriaModel. All three are non-nullable, so unset values read as their type defaults.
 */
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Models;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class CurveRatesEx : QualityCriteriaModel
    {
        [Description("Дата данных точек кривой доходности")]
        public DateTime Date { get; set; }
        [Description("Срок в годах")]
        public decimal Term { get; set; }
        [Description("Значение ставки")]
        public decimal CurveRate { get; set; }
    }
}
