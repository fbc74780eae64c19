/*
 * Checks BankBaselComApi against written Risk/BankBaselClass records. It covers a lookup by
 * fininst ids that spans pages, a lookup by codes that includes an unresolved one, and the error
 * for a missing id list.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>BankBaselComApi: the Basel III classes of banks for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class BankBaselComApiTests
    {
        private const string Api = "RennoTra.BankBaselComApi";
        private readonly AddinFixture _addin;

        public BankBaselComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            // 101 rows come in two pages of 100.
            _addin.WriteRecords("Risk/BankBaselClass", false, Enumerable.Range(0, 101).Select(i => new { fininstid = 7901 }).ToArray());
            var table = _addin.CallCom(Api, "GetBankBaselClassByIds", List(7901), Date.AddDays(-30), Date);
            // All 101 rows reach the table, and each flattens to the same three columns, so
            // Distinct leaves a single value.
            Assert.Equal((101, "7901|FININSTID|7901"), (Count(table), Rows(table, "RequestedCode", "RequestedType", "fininstid").Split('/').Distinct().Single()));
            _addin.WriteRecords("Risk/BankBaselClass", false, new { fininstid = 7902 });
            // Inn2 resolves to 7902 through the company records. The second code keeps its own
            // row, with fininstid 0 and the not-found error.
            Assert.Equal($"{Inn2}|INN|7902|/0000000000||0|Не найден в категории \"Компании\"",
                Rows(_addin.CallCom(Api, "GetBankBaselClassByCodes", List(Inn2, "0000000000"), Date.AddDays(-30), Date), "RequestedCode", "RequestedType", "fininstid", "RequestedCodeError"));
            // A null id list yields the argument-not-given error instead of an exception.
            Assert.EndsWith("Аргумент \"fininstIds\" не указан", Error(_addin.CallCom(Api, "GetBankBaselClassByIds", null, Date.AddDays(-30), Date)));
        }
    }
}
