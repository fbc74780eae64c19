/*
 * On login, sends the environment statistics for the current user to the system API in the
 * background.
 */
using System;
using System.Threading.Tasks;
using DataHubAdapter;

namespace RennoTra.Helpers
{
    internal class LoginHandler: ILoginHandler
    {
        private readonly Func<ISystemApi> _systemApi;
        private readonly IEfirAddin _addin;
        public LoginHandler(Func<ISystemApi> systemApi, IEfirAddin addin)
        {
            _systemApi = systemApi;
            _addin = addin;
        }

        public void OnLogin(string username)
        {
            // OnLogin returns at once without waiting, and any exception from gathering or posting
            // stays inside the task. The API is obtained from the factory on each login.
            Task.Run(async () =>
            {
                var info = EnvironmentInfoGatherer.GetEnvironmentInfo(_addin.Version, _addin.TemplatesVersion);
                await _systemApi().PostExcelStatistics(info, username);
            });
        }
    }
}
