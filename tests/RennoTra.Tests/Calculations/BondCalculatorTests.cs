using System;
using System.Collections.Generic;
using System.Linq;
using BridaZo.BondCalculator;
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
    }
}
