/*
 * Checks the events calendar and dividend calls: one calendar record with three events for the
 * bond, two dividend rows and two V2 events are written. The calls then ask for events within a
 * year from Date, dividends by period date or by cut-off window, and the V2 calendar. Last come
 * the errors for an unknown event type and a reversed period.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>TimeTable: the events calendar and dividends of instruments for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class TimeTableTests
    {
        private const string Api = "RennoTra.TimeTable";
        private readonly AddinFixture _addin;

        public TimeTableTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // An empty holiday list, so no days are treated specially here.
            _addin.WriteRecords("Info/Holidays", false);
            // The events come in one record as a list; the coupon dated half a year before Date
            // falls outside the queried period and must not appear.
            _addin.WriteRecords("Info/Calendar", true, new
            {
                TimeTableFields = new object[]
                {
                    new { FinToolID = 7703, EventType = "CPN", EventDate = "2024-01-15T00:00:00", PayDate = "2024-01-15T00:00:00", Value = 40.0, CouponRate = 8.0 },
                    new { FinToolID = 7703, EventType = "CPN", EventDate = "2023-07-15T00:00:00", PayDate = "2023-07-15T00:00:00", Value = 40.0, CouponRate = 8.0 },
                    new { FinToolID = 7703, EventType = "MTY", EventDate = "2024-06-15T00:00:00", PayDate = "2024-06-15T00:00:00", Value = 1000.0 },
                }
            });
            // Two yearly dividend rows; the period-date query keeps only the later one, and the
            // cut-off query returns both.
            _addin.WriteRecords("Info/ShareDividend", false,
                new { fintoolid = 7701, is_main = true, period_date = "2023-12-31T00:00:00", registry_cutoff_date = "2024-02-01T00:00:00" },
                new { fintoolid = 7701, is_main = true, period_date = "2022-12-31T00:00:00", registry_cutoff_date = "2023-02-01T00:00:00" });
            // Two V2 events for the bond; the answer lists the later one first.
            _addin.WriteRecords("Info/CalendarV2", false,
                new { FinToolID = 7703, EventDate = "2024-01-15T00:00:00" }, new { FinToolID = 7703, EventDate = "2024-06-15T00:00:00" });

            // The events within the period.
            Assert.Equal($"{Bond}|CPN|2024-01-15|40.0|8.0/{Bond}|MTY|2024-06-15|1000.0|",
                Rows(_addin.CallCom(Api, "GetTimeTable", List(Bond), List("CPN", "MTY"), true, Date, Date.AddYears(1)), "RequestedCode", "EventType", "EventDate", "Value", "CouponRate"));
            // By the period date from a date on, or by the registry cut-off date within a period.
            Assert.Equal($"{Isin1}|ComBond1|2023-12-31", Rows(_addin.CallCom(Api, "GetShareDividend", List(Isin1), Date.AddYears(-1)), "RequestedCode", "NickName", "period_date"));
            // The extra argument 1 picks the cut-off window of one year either side of Date, and
            // both dates fall inside it, newest first.
            Assert.Equal("2024-02-01/2023-02-01", Rows(_addin.CallCom(Api, "GetShareDividend", List(Isin1), Date.AddYears(-1), Date.AddYears(1), 1), "registry_cutoff_date"));
            Assert.Equal($"{Bond}|2024-06-15/{Bond}|2024-01-15", Rows(_addin.CallCom(Api, "GetCalendarV2", List(Bond), true, null, Date, Date.AddYears(1), true), "RequestedCode", "EventDate"));

            // An unknown event type gives a message that lists the accepted ones.
            Assert.EndsWith("Значение NOPE некорректно, ожидается CONV, CALL, CPN, MTY, DIV, DFLT", Error(_addin.CallCom(Api, "GetCalendarV2", List(Bond), true, List("NOPE"))));
            // An end a year before the start gives the period error.
            Assert.EndsWith("Задан некорректный промежуток времени", Error(_addin.CallCom(Api, "GetTimeTable", List(Bond), List("CPN"), true, Date, Date.AddYears(-1))));
        }
    }
}
