/*
 * Offers synchronous and asynchronous retrieval of a Rule421Result from a CallInfo call, plus a
 * boolean argument check.
 */
using Common;
namespace RennoTra.Providers
{
    using System.Threading.Tasks;

    public interface IRule421Provider
    {
        Rule421Result GetData(CallInfo callInfo);

        Task<Rule421Result> GetDataAsync(CallInfo callInfo);

        bool ParseArguments(CallInfo callInfo);
    }
}
