/*
 * Parses a CallInfo call into a TimingGroupRequest and asynchronously returns its
 * TimingGroupResultEx.
 */
using Common;
namespace RennoTra.Providers
{
    using System.Threading.Tasks;
    using RennoTra.Providers.RiskDate;

    public interface IRiskDateProvider
    {
        Task<TimingGroupResultEx> GetDataAsync(TimingGroupRequest request);

        bool TryCreateRequest(CallInfo call, out TimingGroupRequest request);
    }
}
