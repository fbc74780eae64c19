// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Moex
{
    public class Board
    {
        public long? Id { get; set; }
        public string BoardId { get; set; }
        public string Title { get; set; }
    }

    public class BoardGroup
    {
        public long? Id { get; set; }
        public IEnumerable<Board> Boards { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
    }

    public class BoardsResponse
    {
        public IEnumerable<Engine> Engines { get; set; }
    }

    public class DerivativesUderlyingAssetFields : IFields
    {
        public long bcontract_fintoolid { get; set; }
        public string basset_code { get; set; }
        public string bcontract_ticker { get; set; }
        public DateTime? fut_min_exp_date { get; set; }
        public DateTime? fut_max_exp_date { get; set; }
        public DateTime? spread_min_exp_date { get; set; }
        public DateTime? spread_max_exp_date { get; set; }
        public DateTime? o_sh_minstartdate { get; set; }
        public DateTime? o_sh_maxenddate { get; set; }
        public DateTime? o_fut_minstartdate { get; set; }
        public DateTime? o_fut_maxenddate { get; set; }
    }

    public class DividendYieldFields : IFields
    {
        public long fintoolId { get; set; }
        public int? year { get; set; }
    }

    public class Engine
    {
        public long? Id { get; set; }
        public IEnumerable<Market> Markets { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
    }

    public class FuturesFields : IFields
    {
        public long id_iss { get; set; }
        public DateTime? expiration_date { get; set; }
        public int? ba_currency { get; set; }
        public int? ba_trade_currency { get; set; }
        public string secid { get; set; }
        public string secid_full { get; set; }
        public int? counter { get; set; }
        public string short_name { get; set; }
        public string cfi_name { get; set; }
    }

    public class HistoryBaseFields : IFields
    {
        public string secid { get; set; }
        public string shortname { get; set; }
        public string engine { get; set; }
        public string market { get; set; }
        public DateTime tradedate { get; set; }
        public int tradingsession { get; set; }
        public decimal? close { get; set; }
    }

    public class HistoryColumnsFields : IFields
    {
        public string short_title { get; set; }
        public string name { get; set; }
        public string title { get; set; }
        public string engine { get; set; }
        public string market { get; set; }
        public int is_hidden { get; set; }
    }

    public class HistoryCurrencyFuturesFields : HistoryBaseFields
    {
    }

    public class HistoryCurrencySeltFields : HistoryBaseFields
    {
    }

    public class HistoryFuturesFortsFields : HistoryBaseFields
    {
    }

    public class HistoryFuturesOptionsFields : HistoryBaseFields
    {
    }

    public class HistoryStockBondsFields : HistoryBaseFields
    {
        public string isin { get; set; }
    }

    public class HistoryStockCcpFields : HistoryBaseFields
    {
        public string isin { get; set; }
    }

    public class HistoryStockIndexFields : HistoryBaseFields
    {
    }

    public class HistoryStockNdmFields : HistoryBaseFields
    {
        public string isin { get; set; }
    }

    public class HistoryStockQnvFields : HistoryBaseFields
    {
        public string isin { get; set; }
    }

    public class HistoryStockRepoFields : HistoryBaseFields
    {
        public string isin { get; set; }
    }

    public class HistoryStockSharesFields : HistoryBaseFields
    {
        public string isin { get; set; }
    }

    public class Market
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<BoardGroup> BoardGroups { get; set; }
        public string Title { get; set; }
    }

    public class NccIndicativeRiskCurrencyFields : IFields
    {
        public long fintoolid { get; set; }
        public DateTime? dt { get; set; }
        public decimal? risk_fall_rate { get; set; }
        public decimal? risk_grow_rate { get; set; }
    }

    public class NccIndicativeRiskFondFields : IFields
    {
        public long fintoolid { get; set; }
        public DateTime? dt { get; set; }
        public decimal? risk_fall_rate { get; set; }
        public decimal? risk_grow_rate { get; set; }
    }

    public class NccMarketRiskCurrencyFields : IFields
    {
        public long fintoolid { get; set; }
        public DateTime? dt { get; set; }
        public decimal? risk_fall_rate { get; set; }
        public decimal? risk_grow_rate { get; set; }
    }

    public class NccMarketRiskFields : IFields
    {
        public decimal? settl_price { get; set; }
        public string ban_short_sale { get; set; }
        public decimal? risk_fall_rate { get; set; }
        public decimal? risk_grow_rate { get; set; }
        public decimal? lower_bound { get; set; }
        public long fintoolid { get; set; }
        public DateTime? dt { get; set; }
        public int range_id { get; set; }
        public DateTime fix_date { get; set; }
        public long begin_range { get; set; }
        public long? end_range { get; set; }
        public bool? to_ensuring { get; set; }
        public decimal? penalty_money { get; set; }
        public decimal? penalty_sec { get; set; }
        public decimal? upper_bound { get; set; }
    }

    public class NccPercentRiskFields : IFields
    {
        public long fintoolid { get; set; }
        public DateTime? dt { get; set; }
        public decimal? risk_fall_rate { get; set; }
        public decimal? risk_grow_rate { get; set; }
    }

    public class NccStatParamsFuturesFields : IFields
    {
        public long fintoolId { get; set; }
        public string SecId { get; set; }
        public string Isin { get; set; }
        public bool? RequestIsIsin { get; set; }
        public DateTime? StatParamsEndDate { get; set; }
    }

    public class OptionsFields : IFields
    {
        public int? strike_price { get; set; }
        public string secid { get; set; }
        public DateTime? end_option_exp { get; set; }
        public long id_options { get; set; }
        public string secid_full { get; set; }
        public string underlying_symbol { get; set; }
        public string option_type { get; set; }
        public DateTime? start_option_exp { get; set; }
        public DateTime? end_trade { get; set; }
        public int? counter { get; set; }
        public string full_name { get; set; }
    }

    public class SecColumnsFields : IFields
    {
        public string short_title { get; set; }
        public string name { get; set; }
        public string title { get; set; }
    }

    public class SecuritiesFields : IFields
    {
        public long? id_iss { get; set; }
        public string boardid { get; set; }
        public string cfi_name { get; set; }
        public long? fintoolid { get; set; }
        public string secid { get; set; }
        public string isin { get; set; }
        public string reg_code { get; set; }
        public string short_name { get; set; }
    }

    public class SecurityGroupsResponse
    {
    }

    public class StockBoardsFields : IFields
    {
        public long? fintoolId { get; set; }
        public DateTime? listed_from { get; set; }
    }

    public class StocksFields : IFields
    {
        public long? fintoolId { get; set; }
        public string primary_boardid { get; set; }
        public string grp { get; set; }
        public string type { get; set; }
    }

    public static class TypeNames
    {
        public const string BaseFuturesList = "BaseFuturesList";
    }
}
