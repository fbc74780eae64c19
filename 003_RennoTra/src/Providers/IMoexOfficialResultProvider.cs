/*
 * Declares how an official result request is built from a CallInfo and answered as a
 * two-dimensional object array. It also declares asynchronous history, trade history and current
 * snapshot reads for engine, market and board selections.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IMoexOfficialResultProvider
    {
        Task<object[,]> GetDataAsync(MoexOfficialResultRequest request);
        /// <summary>
        /// session defaults to TradingSession.InvestingSession. The engine and market history reads
        /// instead default tradingSession to SessionType.ExchangeTurnovers.
        /// </summary>
        Task<IEnumerable<HistoryBaseFields>> GetMoexOfficialResultByIdsAsync(TypedId[] ids, string[] boardIds, DateTime dateFrom, DateTime? dateTo = null, TradingSession session = TradingSession.InvestingSession);
        Task<IEnumerable<HistoryBaseFields>> GetMoexHistoryAsync(string engine, string market, string[] boards = null, DateTime? dateFrom = null, DateTime? dateTo = null, IEnumerable<TypedId> codes = null, SessionType tradingSession = SessionType.ExchangeTurnovers);
        Task<IEnumerable<HistoryBaseFields>> GetMoexTradeHistoryAsync(string engine, string market, string[] boards = null, DateTime? dateFrom = null, DateTime? dateTo = null, SessionType tradingSession = SessionType.ExchangeTurnovers);
        bool TryCreateRequest(CallInfo call, out MoexOfficialResultRequest request);
        Task<IEnumerable<HistoryOfficialFullFieldsEx>> GetMoexCurrentSnapshotAsync(string engine, string market, TypedId[] instrumentCodes, string[] boardIds = null);
    }
}
