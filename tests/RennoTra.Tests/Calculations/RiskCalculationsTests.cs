/*
 * Checks the risk formulas of BridaZo.Common one case at a time against figures worked by hand in
 * the comments: the G-curve, rates by risk group, timing groups, stress scenarios, liquidity,
 * credit risk and capital adequacy. Each test builds its inputs inline and calls the calculator
 * directly, sharing no state with the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaZo.Common.CapitalAdequacy;
using BridaZo.Common.CreditRisk;
using BridaZo.Common.GCurve;
using BridaZo.Common.Liquidity;
using BridaZo.Common.RateForRiskGroup;
using BridaZo.Common.StressCalculator;
using BridaZo.Common.TimingGroup;
using Efir.DataHub.Models.Models.Risk;
using Xunit;

namespace RennoTra.Tests.Calculations
{
    public class RiskCalculationsTests
    {
        [Fact]
        public void GCurveAddsNelsonSiegelAndHumps()
        {
            // t = 2, tau = 2: 700 + (-100 + 50) * (1 - e^-1) - 50 * e^-1 + 40 * e^-((2 - 1.56) / 1.536)^2
            var curve = new GCurveParams(700, -100, 50, 2, new double[] { 0, 0, 40, 0, 0, 0, 0, 0, 0 });

            // Traced: -50 * 0.6321 = -31.61 and -50 * 0.3679 = -18.39 leave 650.00; the hump adds
            // 40 * e^-0.0821 = 36.85, giving 686.85 to three decimals.
            Assert.Equal(686.8487, GCurveCalculator.CalcGVal(2, curve), 3);
            // 10000 * (e^(686.8487 / 10000) - 1) / 100
            Assert.Equal(7.1099, GCurveCalculator.CalcGofzVal(2, curve), 3);
        }

        [Fact]
        public void RateForRiskGroupWeighsRemainingFlowsByTerm()
        {
            var calcDate = new DateTime(2024, 1, 1);
            // A tuple of dates and amounts paired by index; the first flow falls on calcDate and
            // drops out, so the weights are shares of 50 + 30 + 20 = 100.
            var flows = (new[] { calcDate, new DateTime(2024, 3, 1), new DateTime(2025, 1, 1), new DateTime(2027, 1, 1) },
                new[] { 999m, 50m, 30m, 20m });

            // 0.0025 * 50/100 + 0.01 * 30/100 + 0.016 * 20/100; the flow on calcDate is not counted.
            Assert.Equal(0.00745m, flows.GetRateForGroup7(calcDate));
            // A fixed rate per risk group, and below it one per securitisation type, with no flows
            // involved.
            Assert.Equal(0.08m, RateForRiskGroupCalculator.GetRateForGroupLess7(RiskGroup.Medium));
            Assert.Equal(0.18m, RateForRiskGroupCalculator.GetRateByPercentRiskType(RiskGroup.MediumSecuritisation, PercentRiskType.ComplexSecuritization));
        }

        [Fact]
        public void TimingGroupTakesNearestTermAndItsRule()
        {
            // The issue terms 400 and 100 are day counts; the nearest, 100 (issueRate), decides
            // the group, the date and the rule.
            var result = new TimingGroupCalculator(false).GetTimingGroupResult(true, new DateTime(2024, 1, 10), null, null,
                0.08m, issueMty: 400, issueRate: 100, issueDivid: null, tMin: null, couponType: "Фиксированный");

            // 100 days is past the 90-day end of group 2 and within the 180 days of group 3.
            Assert.Equal(TimingGroup.Group3, result.TimingGroup);
            // 10 January plus 100 days: 21 more in January, 29 in February 2024, 31 in March and
            // 19 in April.
            Assert.Equal(new DateTime(2024, 4, 19), result.Date);
            Assert.Equal(TimingGroupRule.IssueRate, result.Rule);
        }

        [Fact]
        public void StressScenarioRevaluesByDurationConvexityCurrencyAndIndex()
        {
            // The three lists sort instrument types into the scenario's moves: OFZ takes
            // StateBondGrowth, CORP CorporateBondGrowth, and SHARE the currency and index falls,
            // as the expected figures show.
            var calculator = new StressCalculator(new[] { "OFZ" }, new[] { "CORP" }, new[] { "SHARE" });
            var scenario = new ScenarioModel { StateBondGrowth = 0.02, CorporateBondGrowth = 0.01, CurrencyFall = 0.1, IndexFall = -0.2 };
            var portfolio = new[]
            {
                new PortfolioModel { InstrumentType = "OFZ", Position = 1000, Duration = 5, Convexity = 30, Currency = "RUB" },
                new PortfolioModel { InstrumentType = "SHARE", Position = 500, Currency = "USD" },
                new PortfolioModel { InstrumentType = "CORP", Position = 200, Duration = 2, Currency = "RUB", PfiMark = "P" },
            };

            var result = calculator.CalcStressScenario(new[] { scenario }, portfolio, new[] { "OFZ", "SHARE", "CORP" }, new[] { "CORP" });

            // 1000 * (-5 * 0.02 + 0.5 * 30 * 0.02^2) and 500 * (-0.1 - 0.2); the marked row only in PfiRevaluation: 200 * -2 * 0.01.
            Assert.Equal(-94, scenario.Revaluation["OFZ"], 9);
            Assert.Equal(-150, scenario.Revaluation["SHARE"], 9);
            Assert.Equal(0, scenario.Revaluation["CORP"]);
            Assert.Equal(-4, scenario.PfiRevaluation["CORP"], 9);
            // Totals hold the positions themselves, not their revaluation: 1000 for the one OFZ
            // row.
            Assert.Equal(1000, result.Totals["OFZ"]);
        }

        [Fact]
        public void LiquidityGivesDeltaVolumeAdjustmentAndHorizon()
        {
            var result = LiquidityCalculator.Calculate(
                new LiquidityRatingFields { activ_m3 = 1m, mdepthcoef = 1m },
                new LiqRatingParams { Date = new DateTime(2020, 1, 10), PositionCnt = 100, PositionRub = 10000, FaceValueRub = 1000, Duration = 0.04m, LiqTerm = 10, Nu = 0.25m });

            // dlt = (0.4 ln 1 + 0.96 + 0.04) / 100; V0 = 10^3 * (0.01 / 2 * 100) / 1000;
            // adjustment = 0.01 * 10000 * (1 - 10 * 0.5 / 200); horizon = 1 * 100 / (2 * 0.25 * 0.5).
            Assert.Equal(0.01, result.Dlt.Value, 12);
            Assert.Equal(0.5, result.V0.Value, 12);
            Assert.Equal(97.5, result.LiqAdjustment.Value, 9);
            // Hlq is compared with no precision, so the horizon must come out as exactly 400.
            Assert.Equal(400, result.Hlq);
        }

        [Fact]
        public void LiquidityLeavesDeltaEmptyForZeroActivity()
        {
            // The same inputs as the test above except activ_m3, so only the zero activity changes
            // the outcome.
            var result = LiquidityCalculator.Calculate(
                new LiquidityRatingFields { activ_m3 = 0m, mdepthcoef = 1m },
                new LiqRatingParams { Date = new DateTime(2020, 1, 10), PositionCnt = 100, PositionRub = 10000, FaceValueRub = 1000, Duration = 0.04m, LiqTerm = 10, Nu = 0.25m });

            // ln 0 has no value, so the delta and all that rests on it stay empty.
            Assert.Null(result.Dlt);
            Assert.Null(result.LiqAdjustment);
        }

        /// <summary>
        /// The smallest IRiskData the credit risk calculation needs: an identifier and a sum.
        /// </summary>
        class Position : IRiskData
        {
            public string Id { get; set; }
            public double Sum { get; set; }
        }

        [Fact]
        public void CreditRisk710PReservesPoissonDefaultsOfLargestSum()
        {
            // Ten sums of 100 to 1000, the largest being 1000.
            var positions = Enumerable.Range(1, 10).Select(i => new Position { Id = i.ToString(), Sum = 100 * i });

            var result = positions.CalculateCreditRisk();

            // Poisson mean 10 * 0.1917: CDF(1) = 0.429, CDF(2) = 0.699 >= 0.6, so 2 defaults of at most 1000 at recovery 0.35.
            Assert.True(result.Calculated);
            Assert.Equal(2, result.Groups.Single().DefaultsQty);
            // Traced: 2 defaults * 1000 * (1 - 0.35) = 1300.
            Assert.Equal(1300, result.RiskValue, 9);
        }

        [Fact]
        public void CreditRisk710PCountsEachItemOnceAndDefaultsASmallGroupFully()
        {
            // 100 equal sums give buckets of zero width: all items fall in the first one.
            var equal = Enumerable.Range(1, 100).Select(i => new Position { Id = i.ToString(), Sum = 10 }).CalculateCreditRisk();
            // 100 * 10 = 1000: the groups' sums add up to the total only if no item lands in two
            // buckets.
            Assert.Equal(1000, equal.Groups.Sum(g => g.Sum), 9);

            // One item at quantile 0.9: CDF(0) = e^-0.1917 = 0.826 < 0.9, so its one item defaults: 0.65 * 1000.
            var single = new[] { new Position { Id = "1", Sum = 1000 } }.CalculateCreditRisk(0.9);
            Assert.Equal(1, single.Groups.Single().DefaultsQty);
            Assert.Equal(650, single.RiskValue, 9);
        }

        [Fact]
        public void CapitalAdequacyBlendsRuleRatios()
        {
            // Builds a rule of one type and credit risk ratio; the rule name is "ПК" unless given.
            CARule Rule(int type, decimal ratio, string rule = "ПК") => new CARule { RuleType = type, CreditRiskRatio = ratio, Rule = rule };
            var response = new CapitalAdequacyResponse
            {
                IdDoc = 2,
                Rules = new List<CARule> { Rule(0, 0.2m), Rule(1, 0.5m), Rule(2, 1m), Rule(3, 1.5m, "ПКв") }
            };

            // 0.4 * 1 + 0.6 * 1.5, then half rouble-funded: 0.5 * (0.4 * 0.2 + 0.6 * 0.5) + 0.5 * 1.3.
            Assert.Equal(1.3, response.GetRiskRatio(40, null, null), 9);
            // Traced: 0.4 * 0.2 + 0.6 * 0.5 = 0.38, half of it 0.19, plus half of 1.3, 0.65, gives
            // 0.84.
            Assert.Equal(0.84, response.GetRiskRatio(40, null, 0.5), 9);
            // A ПКв position opened before 1 May 2016 takes code 8815 at 1.5.
            var old = response.GetCapitalAdequacy(false, false, new DateTime(2015, 1, 1));
            // The tuple compares the code and the ratio in one assert.
            Assert.Equal(("8815", 1.5m), (old.Code, old.CreditRiskRatio.Value));
        }
    }
}
