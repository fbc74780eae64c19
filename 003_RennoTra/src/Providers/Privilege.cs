/*
 * Lists the privileges that ISubscriptionProvider.HasPrivilegeAsync accepts. Each is tagged
 * through DescriptionAttribute with an HTTP method and route.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using Autofac;
using Efir.DataHub.Models.Models.Account;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public enum Privilege
    {
        [Description("POST /Archive/MultiHistory")]
        ArchiveMultiHistory,
        [Description("POST /Moex/History")]
        MoexHistory,
        [Description("GET /Info/FintoolReferenceData")]
        InfoFintoolReferenceData,
        [Description("GET /Info/IFXFintoolRefData")]
        InfoIFXFintoolRefData,
        [Description("POST /Dfa/org-roles")]
        Dfa,
        [Description("POST /Archive/MoexCurrentSnapshot")]
        ArchiveMoexCurrentSnapshot,
        /// <summary>
        /// DataHubForExcelDfa equals Dfa and carries the same description, so both names compare
        /// equal and denote one privilege.
        /// </summary>
        [Description("POST /Dfa/org-roles")]
        DataHubForExcelDfa = Dfa
    }
}
