/*
 * Checks the SPPI COM API: testing results, criteria, parameter values, parameter list and
 * covenant list are written to the data hub and read back, and a parameter query whose actual date
 * comes before its calculation date must give an error.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>SppiV2ComApi: the SPPI test results, criteria and parameters for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class SppiV2ComApiTests
    {
        private const string Api = "RennoTra.SppiV2ComApi";
        private readonly AddinFixture _addin;

        public SppiV2ComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            _addin.WriteRecords("SppiV2/Testing", false, new { fintoolid = 7701 });
            _addin.WriteRecords("SppiV2/CriteriaList", false, new { id = 1 }, new { id = 2 });
            // Parameter values exist only for 7702, which is why that call asks for Isin2.
            _addin.WriteRecords("SppiV2/ParamsValue", false, new { fintoolId = 7702 });
            _addin.WriteRecords("SppiV2/ParamList", false, new { id = 1 }, new { id = 2 }, new { id = 3 });
            _addin.WriteRecords("SppiV2/CovenantList", false, new { id = 1, name = "Ковенант1", type = 2 });

            Assert.Equal($"{Isin1}|7701", Rows(_addin.CallCom(Api, "GetTestingResult", List(Isin1), Date), "RequestedCode", "fintoolid"));
            Assert.Equal("1/2", Rows(_addin.CallCom(Api, "GetCriteriaList"), "id"));
            // An actual date equal to the calculation date is accepted.
            Assert.Equal($"{Isin2}|7702", Rows(_addin.CallCom(Api, "GetParamsValue", List(Isin2), Date, Date), "RequestedCode", "fintoolId"));
            Assert.Equal("1/2/3", Rows(_addin.CallCom(Api, "GetParamsList"), "id"));
            Assert.Equal("1|Ковенант1|2", Rows(_addin.CallCom(Api, "GetCovenantList"), "id", "name", "type"));
            // An actual date one day before the calculation date gives the date-order error.
            Assert.EndsWith("actualDate должна быть больше или равна calcDate", Error(_addin.CallCom(Api, "GetParamsValue", List(Isin2), Date, Date.AddDays(-1))));
        }
    }
}
