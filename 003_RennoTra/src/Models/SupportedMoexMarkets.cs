/*
 * Lists the engine-and-market pairs this code supports, each written as a lowercase "engine
 * market" key, and maps history requests to their row model type. Boards, engine/market pairs and
 * requests are all turned into the same key format before lookup.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Requests.V2.Moex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
	public static class SupportedMoexMarkets
	{
		public const string StockBonds = "stock bonds";

		public const string StockCcp = "stock ccp";

		public const string StockIndex = "stock index";

		public const string StockNdm = "stock ndm";

		public const string StockGcc = "stock gcc";

		public const string StockForeignNdm = "stock foreignndm";

		public const string StockOtc = "stock otc";

		public const string StockQnv = "stock qnv";

		public const string StockRepo = "stock repo";

		public const string StockForeignShares = "stock foreignshares";

		public const string StockShares = "stock shares";

		public const string FuturesOptions = "futures options";

		public const string FuturesForts = "futures forts";

		public const string CurrencyFutures = "currency futures";

		public const string CurrencySelt = "currency selt";

		public const string OtcNdm = "otc ndm";

		/// <summary>
		/// Lookups work only if both parts are lowercased and joined by a single space, exactly as
		/// the constants are written.
		/// </summary>
		public static HashSet<string> MarketsList = new HashSet<string>
		{
			StockBonds, StockCcp, StockIndex, StockNdm, StockGcc, StockForeignNdm,
			StockOtc, StockQnv, StockRepo, StockForeignShares, StockShares, FuturesOptions,
			FuturesForts, CurrencyFutures, CurrencySelt,OtcNdm
		};

		public static bool IsSupported(this Efir.DataHub.Models.Models.Moex.Market market, Engine engine)
		{
			// ToLower follows the current culture. A null engine or market leaves that part empty
			// (for example " bonds"), which matches no entry and so gives false.
			return MarketsList.Contains($"{engine?.Name?.ToLower()} {market?.Name?.ToLower()}");
		}

		public static bool IsSupported(this MoexBoard item)
		{
			return MarketsList.Contains($"{item?.ENGINE_NAME?.ToLower()} {item?.MARKET_NAME?.ToLower()}");
		}

		public static string HistoryModelName(this HistoryRequest request)
		{
			return $"{request?.engine?.ToLower()} {request?.market?.ToLower()}";
		}

		/// <summary>
		/// For example, engine "Stock" and market "Bonds" give the key "stock bonds", which returns
		/// HistoryStockBondsFields. Several markets share one model: the three ndm markets use the
		/// Ndm fields, gcc and repo use the Repo fields, and otc, shares and foreign shares use the
		/// Shares fields. Any key not in the switch, including one built from a null request,
		/// returns null.
		/// </summary>
		public static Type GetHistoryModelType(this HistoryRequest request)
		{
			switch (request.HistoryModelName())
            {
				case StockBonds: return typeof(HistoryStockBondsFields);
				case StockCcp: return typeof(HistoryStockCcpFields);
				case StockIndex: return typeof(HistoryStockIndexFields);
				case StockNdm:
				case StockForeignNdm:
				case OtcNdm:
					return typeof(HistoryStockNdmFields);
				case StockOtc: return typeof(HistoryStockSharesFields);
				case StockQnv: return typeof(HistoryStockQnvFields);
				case StockGcc:
				case StockRepo: return typeof(HistoryStockRepoFields);
				case StockShares:
				case StockForeignShares: return typeof(HistoryStockSharesFields);
				case FuturesOptions: return typeof(HistoryFuturesOptionsFields);
				case FuturesForts: return typeof(HistoryFuturesFortsFields);
				case CurrencyFutures: return typeof(HistoryCurrencyFuturesFields);
				case CurrencySelt: return typeof(HistoryCurrencySeltFields);
				default: return null;
			}
        }
	}
}
