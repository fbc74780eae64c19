using System;
using System.Collections.Generic;
using System.Linq;
using BridaZo.BondCalculator;
using BridaZo.BondCalculator.Enums;
using BridaZo.BondCalculator.Models;
using BridaZo.Common;
using BridaZo.Common.GCurve;
using Efir.DataHub.Models.Models.Info;
using Xunit;

namespace RennoTra.Tests.Calculations
{
    public class BondCalculatorTests
    {
        static TimeTableFieldsDto Event(string type, string operation, int year, decimal pay, long id) => new TimeTableFieldsDto
        {
            EventID = id, EventType = type, TypeOperation = operation, EventDate = new DateTime(year, 1, 1), PayDate = new DateTime(year, 1, 1),
            RateDate = new DateTime(2024, 12, 20), Pay1Bond = pay, Value = 10, EventPeriod = 365
        };

        [Fact]
        public void YieldToMaturityOfParBondIsItsCouponRate()
        {
            // Two yearly coupons of 100 and the face value 1000, bought at 1000 on 1 January 2025.
            var workingDays = WorkingDays.FromHolidays(new DateTime(2024, 12, 1), new DateTime(2027, 2, 1), new List<HolidaysFields>());
            var calendar = new CashFlowCalendar(new[]
            {
                Event("CPN", null, 2026, 100, 1), Event("CPN", null, 2027, 100, 2), Event("MTY", "OM", 2027, 1000, 3)
            }, workingDays);
            var bond = new Bond(new FintoolDto { Basis = "act/365", CouponPeriod = 365, CouponPerYear = 1, CouponType = "Постоянный" },
                new BondPrice { Date = new DateTime(2025, 1, 1), CurrentFaceValue = 1000, FaceValue = 1000, FullPrice = 1000 });
            var curve = new GCurveParams(800, 0, 0, 1, new double[9]);

            var result = new BridaZo.BondCalculator.BondCalculator(new BondCalcData(bond, calendar, workingDays, curve))
                .CalculateFromFullPrice(ReferencePointRequest.ParsePoints("M"));

            var maturity = result.Value.Single();
            // 100 / 1.1 + 1100 / 1.1^2 = 1000; duration (1 * 90.91 + 2 * 909.09) / 1000.
            Assert.Equal(0.10, maturity.Yield, 5);
            Assert.Equal(1.9091, maturity.Duration, 4);
            // The flat curve of 800 bp (continuous) is 8.33% a year: G-spread 1000 * (10 - 8.33).
            Assert.Equal(167.13, maturity.Gspread, 1);
        }

        [Fact]
        public void FixCouponMethodProjectsAnUnknownCouponAtTheFixedRate()
        {
            // The yearly coupons' rates are fixed on 20 December 2025, after the calculation date, so they are projected.
            var rows = new[] { Event("CPN", null, 2026, 100, 1), Event("CPN", null, 2027, 100, 2), Event("MTY", "OM", 2027, 1000, 3) };
            rows[0].RateDate = rows[1].RateDate = new DateTime(2025, 12, 20);
            var workingDays = WorkingDays.FromHolidays(new DateTime(2024, 12, 1), new DateTime(2027, 2, 1), new List<HolidaysFields>());
            var bond = new Bond(new FintoolDto { Basis = "act/365", CouponPeriod = 365, CouponPerYear = 1, CouponType = "Постоянный" },
                new BondPrice { Date = new DateTime(2025, 1, 1), CurrentFaceValue = 1000, FaceValue = 1000, FullPrice = 1000 });

            var result = new BridaZo.BondCalculator.BondCalculator(new BondCalcData(bond, new CashFlowCalendar(rows, workingDays), workingDays,
                new GCurveParams(800, 0, 0, 1, new double[9])), couponMethod: CouponMethod.FixCoupon).CalculateFromFullPrice(ReferencePointRequest.ParsePoints("M"));

            // The fixed value 8 is a yearly rate in percent: coupons of 80 on the face value 1000 bought at par yield 8%.
            Assert.Equal(0.08, result.Value.Single().Yield, 5);
        }

        [Fact]
        public void AccruedInterestUnderActActIsdaCountsLeapYearDaysOver366()
        {
            // A 10% yearly coupon paid on 1 March 2025, so the period began on 1 March 2024, after 29 February.
            TimeTableFieldsDto Row(string type, string operation, decimal pay) => new TimeTableFieldsDto
            {
                EventID = type == "CPN" ? 1 : 2, EventType = type, TypeOperation = operation, EventDate = new DateTime(2025, 3, 1),
                PayDate = new DateTime(2025, 3, 1), RateDate = new DateTime(2024, 2, 20), Pay1Bond = pay, Value = 10, EventPeriod = 365
            };
            var workingDays = WorkingDays.FromHolidays(new DateTime(2024, 1, 1), new DateTime(2025, 12, 31), new List<HolidaysFields>());
            var calendar = new CashFlowCalendar(new[] { Row("CPN", null, 100), Row("MTY", "OM", 1000) }, workingDays);
            var bond = new Bond(new FintoolDto { Basis = "act/act ISDA", CouponPeriod = 365, CouponPerYear = 1, CouponType = "Постоянный", AccruedIntCalcType = 1 },
                new BondPrice { Date = new DateTime(2024, 9, 1), CurrentFaceValue = 1000, FaceValue = 1000, FullPrice = 1000 });

            var accrued = new BridaZo.BondCalculator.BondCalculator(new BondCalcData(bond, calendar, workingDays, new GCurveParams(800, 0, 0, 1, new double[9])))
                .GetAccruedInterest(new DateTime(2024, 9, 1));

            // 184 days, all in the leap year 2024: 1000 * 10% * 184 / 366.
            Assert.Equal(50.27, accrued, 2);
        }

        // act/365: from the projection (2 January 2023) by the offer spacing of 731 days, to 2025, then 2027.
        // NL/365: 730 days without 29 February, which is skipped from a non-leap start year: 2023, 2025, then 2027.
        [Theory]
        [InlineData("act/365", 3)]
        [InlineData("NL/365", 1)]
        public void EstimatedCallOfPerpetualBondIsFoundWhenOfferProjectionPrecedesProjectedCoupons(string basis, int expectedDay)
        {
            // Yearly coupons to 2026 and two past offers a year apart; the projection from them (1 January 2023)
            // lies before the projected coupons, which begin at the last coupon on 1 January 2026.
            var rows = Enumerable.Range(2020, 7).Select(year => Event("CPN", null, year, 50, year)).ToList();
            rows.Add(Event("CALL", "O", 2021, 1000, 1));
            rows.Add(Event("CALL", "O", 2022, 1000, 2));
            var workingDays = WorkingDays.FromHolidays(new DateTime(2019, 1, 1), new DateTime(2028, 12, 31), new List<HolidaysFields>());
            var calendar = new CashFlowCalendar(rows.OrderBy(r => r.EventDate).ToList(), workingDays);
            var bond = new Bond(new FintoolDto { Basis = basis, CouponPeriod = 365, CouponPerYear = 1, CouponType = "Постоянный", MaturityGroup = "Бессрочные" },
                new BondPrice { Date = new DateTime(2026, 6, 1), CurrentFaceValue = 1000, FaceValue = 1000, FullPrice = 1000 });
            var calculator = new BridaZo.BondCalculator.BondCalculator(new BondCalcData(bond, calendar, workingDays, new GCurveParams(800, 0, 0, 1, new double[9])));

            var run = System.Threading.Tasks.Task.Run(() => calculator.CalculateFromFullPrice(ReferencePointRequest.ParsePoints("M")));

            Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "the estimate never ends");
            Assert.Equal(new DateTime(2027, 1, expectedDay), run.Result.Value.Single().EventDate);
        }
    }
}
