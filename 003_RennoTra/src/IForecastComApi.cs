/*
 * COM-visible contract for forecast reference data, with each method returning an ITableResult.
 * All methods but one take no arguments, so a caller can fetch those tables directly.
 */
using RennoTra.Common;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("3f6dca14-c527-411e-8407-1209939326c0")]
    public interface IForecastComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [System.ComponentModel.Description("Получить список аналитиков")]
        ITableResult GetAnalysts();

        [System.ComponentModel.Description("Получить список анализируемых эмитентов")]
        ITableResult GetEmitents();

        [System.ComponentModel.Description("Получить список маркетмейкеров (инвесткомпаний), предоставляющих прогнозы и рекомендации")]
        ITableResult GetMarketMakers();

        [System.ComponentModel.Description("Получить текущий консенсус-прогноз по ценам и консенсус-рекомендации")]
        ITableResult GetPriceConsensus();

        [System.ComponentModel.Description("Получить список ценных бумаг (акции и депозитарные расписки), по которым предоставляются прогнозы и рекомендации")]
        ITableResult GetSecurities();

        /// <summary>
        /// The only method here with arguments. instrumentTypedIds is required, while marketMakers
        /// defaults to null and may be left out.
        /// </summary>
        [System.ComponentModel.Description("Получить текущие прогнозы по ценам и рекомендации")]
        ITableResult GetTargetPrices(object instrumentTypedIds, object marketMakers = null);
    }
}
