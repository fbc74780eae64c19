/*
 * Checks that the NSD COM API, called as a macro through the shared add-in fixture, returns NSD
 * common data for ISINs and issuer data for an INN. Codes that cannot be resolved still get a row
 * carrying an error text.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>NsdComApi: the NSD data of instruments and issuers for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class NsdComApiTests
    {
        private const string Api = "RennoTra.NsdComApi";
        private readonly AddinFixture _addin;

        public NsdComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            _addin.WriteRecords("Nsd/CommonData", false, new { fintoolid = 7701 }, new { fintoolid = 7702 });
            _addin.WriteRecords("Nsd/Emitents", false, new { fininstid = 7901 }, new { fininstid = 7902 });

            // Rows follow the requested order. XS0000000000 is unknown, so its fintoolid is empty
            // and RequestedCodeError says it was not found.
            Assert.Equal($"{Isin1}|7701|/{Isin2}|7702|/XS0000000000||Не найден в категории \"Глобальные инструменты\"",
                Rows(_addin.CallCom(Api, "GetCommonData", List(Isin1, Isin2, "XS0000000000")), "RequestedCode", "fintoolid", "RequestedCodeError"));
            // Inn1 resolves to issuer 7901, and RequestedType reports that the code was read as an
            // INN.
            Assert.Equal($"{Inn1}|INN|7901", Rows(_addin.CallCom(Api, "GetNsdEmitents", List(Inn1)), "RequestedCode", "RequestedType", "fininstid"));
        }
    }
}
