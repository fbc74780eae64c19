/*
 * Writes one message at each of three log levels through COM, then reads the add-in's log back and
 * finds each message after its level tag and a number in parentheses.
 */
using System.Text.RegularExpressions;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>EfirLog: a macro's messages in the add-in's log.</summary>
    [Collection(AddinFixture.Collection)]
    public class EfirLogTests
    {
        private readonly AddinFixture _addin;

        public EfirLogTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void WritesEachLevel()
        {
            _addin.CallCom("RennoTra.EfirLog", "WriteInfo", "ComLog info\r\nsecond line");
            _addin.CallCom("RennoTra.EfirLog", "WriteWarning", "ComLog warning");
            _addin.CallCom("RennoTra.EfirLog", "WriteError", "ComLog error");

            var log = AddinLog();
            // The two-line message keeps its line break in the log; the pattern allows a space
            // before it and either CRLF or LF.
            Assert.Matches(@"\[INF\] \(\d+\) ComLog info \r?\nsecond line", log);
            Assert.Matches(@"\[WRN\] \(\d+\) ComLog warning", log);
            Assert.Matches(@"\[ERR\] \(\d+\) ComLog error", log);
        }
    }
}
