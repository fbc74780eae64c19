/*
 * Creates a client adapter session from a login handler and app version, tests a connection with
 * optional settings, and reports the server models version.
 */
namespace RennoTra.Providers
{
    using System;

    using DataHubAdapter;

    using RennoTra.Models.Connection;

    public interface ISessionService
    {
        IClientAdapter CreateSession(ILoginHandler loginHandler, string appVersion, bool refreshToken);
        bool TestConnect(RennoTra.Models.Connection.ConnectionSettings settings = null);
        Version ServerModelsVersion { get; }
    }
}
