/*
 * Paged cache request with a filter string and an optional update date.
 */
using Efir.DataHub.Models.Requests.V2;
using System;

namespace DataHubAdapter
{
    public interface ICacheRequest : IPagedRequest
    {
        string filter { get; set; }
        DateTime? UpdateDate { get; set; }
    }
}
