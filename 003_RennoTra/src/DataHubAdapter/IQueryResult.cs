/*
 * Query outcome: success and fail flags, an exception and a value, plus a settable request id and
 * request. The generic form retypes Value.
 */
using System;

namespace DataHubAdapter
{
    public interface IQueryResult
    {
        Exception Exception { get; }
        bool Success { get; }
        bool Fail { get; }
        object Value { get; }
        string RequestId { get; set; }
        object Request { get; set; }
    }

    public interface IQueryResult<T> : IQueryResult
    {
        new T Value { get; }
    }
}
