using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    /// <summary>
    /// COM contract for NCC risk parameters; fintoolId and date are optional on most methods.
    /// </summary>
    [ComVisible(true)]
    [Guid("A927FA36-F63B-42A0-8E0F-B36025D35113")]
    public interface INccComApi
    {
        /// <summary>
        /// Shared telemetry object used by templates.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// Динамические риск-параметры рыночных рисков на валютном рынке, НКЦ
        /// </summary>
        [Description("Динамические риск-параметры рыночных рисков на валютном рынке, НКЦ")]
        ITableResult GetMarketRiskCurrency(object fintoolId = null, object date = null);

        /// <summary>
        /// Динамические риск-параметры рыночных рисков на фондовом рынке, НКЦ
        /// </summary>
        [Description("Динамические риск-параметры рыночных рисков на фондовом рынке, НКЦ")]
        ITableResult GetMarketRiskFond(object fintoolId = null, object date = null);

        /// <summary>
        /// Индикативные ставки риска валютного рынка, НКЦ
        /// </summary>
        [Description("Индикативные ставки риска валютного рынка, НКЦ")]
        ITableResult GetIndicativeRiskCurrency(object fintoolId = null, object date = null);

        /// <summary>
        /// Индикативные ставки риска фондового рынка, НКЦ
        /// </summary>
        [Description("Индикативные ставки риска фондового рынка, НКЦ")]
        ITableResult GetIndicativeRiskFond(object fintoolId = null, object date = null);

        /// <summary>
        /// Индикативные ставки риска срочного рынка, НКЦ
        /// </summary>
        [Description("Индикативные ставки риска срочного рынка, НКЦ")]
        ITableResult GetIndicativeRiskFutures(object fintoolId = null, object date = null);

        /// <summary>
        ///  Динамические риск-параметры процентных рисков на валютном рынке
        /// </summary>
        [Description("Динамические риск-параметры процентных рисков на валютном рынке")]
        ITableResult GetPercentRiskCurrency(string code, DateTime startDate, DateTime endDate);

        /// <summary>
        ///  Динамические риск-параметры рыночных рисков на фондовом рынке
        /// </summary>
        [Description("Динамические риск-параметры рыночных рисков на фондовом рынке")]
        ITableResult GetPercentRiskFond(string code, DateTime startDate, DateTime endDate);
    }
}
