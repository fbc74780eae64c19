/*
 * Checks through COM calls that the account has neither role nor privilege for the method until
 * the fixture grants it, and afterwards reports the privilege, the RennoTra role and a
 * subscription built from it. The add-in is shared with the other tests of the collection.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>EfirAccount: the user's roles and privileges as the DataHub grants them.</summary>
    [Collection(AddinFixture.Collection)]
    public class EfirAccountTests
    {
        private const string Account = "RennoTra.EfirAccount";
        private readonly AddinFixture _addin;

        public EfirAccountTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void RolesPrivilegesAndSubscriptions()
        {
            // Checked before the grant, so the same call can show the grant's effect below.
            Assert.False((bool)_addin.CallCom(Account, "HasPrivilege", "POST /ComAccount/Method"));
            _addin.GrantPrivilege("POST /ComAccount/Method");

            Assert.True((bool)_addin.CallCom(Account, "HasPrivilege", "POST /ComAccount/Method"));
            // Only the exact granted string counts; another method on the same path prefix is
            // still refused.
            Assert.False((bool)_addin.CallCom(Account, "HasPrivilege", "POST /ComAccount/Other"));
            Assert.True((bool)_addin.CallCom(Account, "HasRole", "RennoTra"));
            Assert.False((bool)_addin.CallCom(Account, "HasRole", "Nope"));
            // Subscriptions come back as text with tab-separated fields.
            Assert.Contains("RennoTra\tPOST /ComAccount/Method\tComAccount/Method\tPOST /ComAccount/Method", Text(_addin.CallCom(Account, "GetSubscriptions")));
        }
    }
}
