using System;
using System.Collections.Generic;
using System.Linq;
using BridaZo.Common;
using BridaZo.Common.Models;
using BridaZo.Common.ValueAtRisk;
using Efir.DataHub.Models.Models.Info;
using Xunit;

namespace RennoTra.Tests.Calculations
{
    public class VarTests
    {
        [Fact]
        public void ShareRevaluationAndBacktestExceedance()
        {
            // Mon 8 to Mon 15 January 2024; the weekend is no working day.
            var workingDays = WorkingDays.FromHolidays(new DateTime(2024, 1, 8), new DateTime(2024, 1, 15), new List<HolidaysFields>());
            var closes = new[] { 1000.0, 1010, 1000, 1010, 1000, 900 };
            var history = workingDays.GetWorkingDays().Zip(closes, (day, close) => (day, close)).ToDictionary(p => p.day, p => p.close);
            // The share is its own risk factor, so its beta is 1.
            var share = new VarShareInstrument("RUB", workingDays, new RiskFactorHistory { RiskFactorId = 1, History = history },
                history, new Dictionary<DateTime, double> { [new DateTime(2024, 1, 8)] = 1 }, 0.95);
            var friday = new DateTime(2024, 1, 12);

            // The move into the next working day, Monday: -1000 * ln(900 / 1000).
            Assert.Equal(105.36, share.GetRevaluation(1000, friday), 2);

            var calculator = new VarCalculator(workingDays,
                new[] { new PortfolioPositionVar { Position = new PortfolioPosition { Code = "S", SumRub = 1000 }, VarInstrument = share } }, 0.95);
            // Every earlier move is ln(1.01) in size, so VaR is 2.326 * 0.00995 * 1000 = 23.1: Friday's
            // loss of 105.36 exceeds it, Thursday's 9.95 does not.
            Assert.Equal(23.15, calculator.GetValueAtRisk(friday, 0.99), 2);
            Assert.Equal(1, calculator.GetExceedance(new DateTime(2024, 1, 15), 0.99, 2));
        }
    }
}
