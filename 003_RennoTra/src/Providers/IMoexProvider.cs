/*
 * Declares asynchronous reads of engines, history and security columns, boards, the market tree
 * and derivative underlying assets, plus the last trading day lookup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Models;
using RennoTra.Models.UI;

namespace RennoTra.Providers
{
    public interface IMoexProvider
    {
        Task<IEnumerable<Engine>> EnginesAsync();
        Task<IEnumerable<HistoryColumnsFields>> GetHistoryColumnsAsync();
        Task<IEnumerable<SecColumnsFields>> GetSecColumnsAsync();
        Task<IEnumerable<MoexBoard>> GetBoardsAsync();

        Task<IEnumerable<MoexBoardTreeRecord>> GetMarketsTreeAsync();
        Task<IEnumerable<DerivativesUderlyingAssetFields>> GetDerivativeUnderlyingAssetsAsync();

        /// <summary>
        /// Unlike the other members, this check is synchronous.
        /// </summary>
        bool HasDerivativeUnderlyingAssets();

        /// <summary>
        /// Последний торговый день (не позже сегодняшнего)
        /// </summary>
        Task<System.DateTime> GetLastTradingDayAsync();
    }
}
