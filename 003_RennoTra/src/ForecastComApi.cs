/*
 * Exposes forecast data to COM: analysts, covered issuers, market makers, price consensus, covered
 * securities and target prices. Each method forwards its arguments to the matching provider method
 * through MakeComCallAsync and returns the reply as an ITableResult.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Providers;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
    [Guid("5afce471-324e-40f4-b3a7-c57b4905301a"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к методам контроллера Forecast")]
    public class ForecastComApi: BaseComApi, IForecastComApi
    {
        /// <summary>
        /// Resolved from Container once per instance.
        /// </summary>
        private readonly IForecastComProvider _provider = Container.Resolve<IForecastComProvider>();
        

        /// <summary>
        /// For queries with no parameters only the provider method is passed, so MakeComCallAsync
        /// receives no COM arguments.
        /// </summary>
        [Description("Получить список аналитиков")]
        public ITableResult GetAnalysts()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetAnalystsAsync).GetTableResult();

        [Description("Получить список анализируемых эмитентов")]
        public ITableResult GetEmitents()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentsAsync).GetTableResult();

        [Description("Получить список маркетмейкеров (инвесткомпаний), предоставляющих прогнозы и рекомендации")]
        public ITableResult GetMarketMakers()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetMarketMakersAsync).GetTableResult();

        [Description("Получить текущий консенсус-прогноз по ценам и консенсус-рекомендации")]
        public ITableResult GetPriceConsensus()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetPriceConsensusAsync).GetTableResult();

        [Description("Получить список ценных бумаг (акции и депозитарные расписки), по которым предоставляются прогнозы и рекомендации")]
        public ITableResult GetSecurities()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetSecuritiesAsync).GetTableResult();

        /// <summary>
        /// This is the only query with arguments. It takes instrument typed ids and marketMakers,
        /// which reaches the provider as null when omitted.
        /// </summary>
        [Description("Получить текущие прогнозы по ценам и рекомендации")]
        public ITableResult GetTargetPrices(object instrumentTypedIds, object marketMakers = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTargetPricesAsync, instrumentTypedIds, marketMakers).GetTableResult();
    }
}
