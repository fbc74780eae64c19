/*
 * Registers AutoMapper maps for price-history records. Records from the data hub's RUPrice and
 * Archive models become local extended types, and the local HistoryOfficialFullFieldsEx record
 * becomes a base-fields type and each Moex history model. The first two maps rely only on
 * AutoMapper's name matching, so only properties with the same name on both sides get filled.
 * Every map with a HistoryOfficialFullFieldsEx source goes through MapBaseFields, which supplies
 * the three columns whose names differ between the official record and each HistoryBaseFields
 * target.
 */
using AutoMapper;
using Efir.DataHub.Models;

namespace RennoTra.Mappers
{
    internal class HistoryFieldsProfile : Profile
    {
        public HistoryFieldsProfile()
        {
            // No explicit rules here, so a source property is copied only when the target has a
            // property of the same name.
            CreateMap<Efir.DataHub.Models.Models.RUPrice.HistoryFields, Models.HistoryFieldsEx>();
            CreateMap<Efir.DataHub.Models.Models.Archive.HistoryOfficialFullFieldsV2, Models.HistoryFullFieldsEx>();
            // HistoryBaseFieldsImpl counts as a HistoryBaseFields, so it can use the same
            // MapBaseFields helper as the Moex targets and gets the shared base columns from it.
            CreateMap<Models.HistoryOfficialFullFieldsEx, Models.HistoryBaseFieldsImpl>()
                .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Models.HistoryBaseFieldsImpl>();
            // The bond, CCP, NDM, shares, QNV and repo targets also copy isin explicitly, while
            // the index, options, futures and currency targets carry no isin rule.
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockBondsFields>()
               .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockBondsFields>()
               .ForMember(dst => dst.isin, opt => opt.MapFrom(src => src.isin));
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockCcpFields>()
               .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockCcpFields>()
               .ForMember(dst => dst.isin, opt => opt.MapFrom(src => src.isin));
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockIndexFields>()
                .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockIndexFields>();
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockNdmFields>()
                .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockNdmFields>()
                .ForMember(dst => dst.isin, opt => opt.MapFrom(src => src.isin));
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockSharesFields>()
               .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockSharesFields>()
               .ForMember(dst => dst.isin, opt => opt.MapFrom(src => src.isin));
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockQnvFields>()
               .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockQnvFields>()
               .ForMember(dst => dst.isin, opt => opt.MapFrom(src => src.isin));
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockRepoFields>()
               .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryStockRepoFields>()
               .ForMember(dst => dst.isin, opt => opt.MapFrom(src => src.isin));
            // The futures, options and currency targets get the base renames plus whatever name
            // matching finds, with no extra member rules.
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryFuturesOptionsFields>()
                .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryFuturesOptionsFields>();
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryFuturesFortsFields>()
                .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryFuturesFortsFields>();
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryCurrencyFuturesFields>()
                .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryCurrencyFuturesFields>();
            CreateMap<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryCurrencySeltFields>()
                .MapBaseFields<Models.HistoryOfficialFullFieldsEx, Efir.DataHub.Models.Models.Moex.HistoryCurrencySeltFields>();
        }
    }

    public static class HistoryFieldsProfileExt
    {
        /// <summary>
        /// Adds the renames shared by every history target: last_time becomes tradedate, seccode
        /// becomes secid and shortname_rus becomes shortname. The generic constraints let the
        /// lambdas see these properties on both sides, so any new source must derive from
        /// HistoryOfficialFullFieldsEx and any new target from HistoryBaseFields. The method
        /// returns the same expression, so further ForMember calls can be chained after it, as the
        /// isin rules are.
        /// </summary>
        public static IMappingExpression<T1, T2> MapBaseFields<T1, T2>(this IMappingExpression<T1, T2> mappingExpression)
           where T1 : Models.HistoryOfficialFullFieldsEx
           where T2 : Efir.DataHub.Models.Models.Moex.HistoryBaseFields
        {
            return mappingExpression
                .ForMember(dst => dst.tradedate, opt => opt.MapFrom(src => src.last_time))
                .ForMember(dst => dst.secid, opt => opt.MapFrom(src => src.seccode))
                .ForMember(dst => dst.shortname, opt => opt.MapFrom(src => src.shortname_rus));
        }
    }
}
