/*
 * Parses a CallInfo call into a ReferenceParamsRequest through TryCreateRequest and returns that
 * request's data as an ITableDefinition.
 */
using Common;
using Common.TableExtensions;
namespace RennoTra.Providers
{

    public interface IReferenceParamsProvider
    {
        ITableDefinition GetData(ReferenceParamsRequest request);

        bool TryCreateRequest(CallInfo call, out ReferenceParamsRequest request);
    }
}
