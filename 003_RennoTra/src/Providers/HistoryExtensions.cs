/*
 * Helpers over history rows and the Moex API. Two of them read the nullable duration_n and
 * duration_on values of a row. The third builds Moex trading-history requests by passing the
 * engine, market, boards, period and code periods to
 * MoexOfficialResultProvider.GetHistoryRequests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataHubAdapter;
using RennoTra.Log;
using BridaZo.FinancialReportsConverter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Archive;

namespace RennoTra.Providers
{
    public static class HistoryExtensions
    {
        /// <summary>
        /// A null row or null durations compare as false, so only a positive value in either field
        /// gives true.
        /// </summary>
        public static Boolean HasModifiedDuration(this HistoryFullFields last)
            => last?.duration_n > 0 || last?.duration_on > 0;

        /// <summary>
        /// Takes the smaller duration when both are set, e.g. 4.1 and 3.8 gives 3.8; otherwise it
        /// takes whichever is set, or null. The row must not be null.
        /// </summary>
        public static Decimal? GetModifiedDuration(this HistoryFullFields last)
        {
            if (last.duration_n.HasValue && last.duration_on.HasValue)
                return Math.Min(last.duration_n.Value, last.duration_on.Value);
            return last.duration_n ?? last.duration_on;
        }

        /// <summary>
        /// Запросы истории торгов Мосбиржи по площадкам рынка и периодам действия кодов
        /// (без кодов - один запрос по всем инструментам площадок)
        /// </summary>
        internal static Efir.DataHub.Models.Requests.V2.Moex.HistoryRequest[] HistoryRequest(this IMoexApi moexApi, string engine, string market, string[] boards, DateTime dateFrom, DateTime dateTo,
            IEnumerable<CodePeriod> codePeriods, TypedId[] codes, RennoTra.Models.SessionType tradingSession)
            => MoexOfficialResultProvider.GetHistoryRequests(new BoardsData(engine, market, boards), dateFrom, dateTo, codePeriods).ToArray();
    }
}
