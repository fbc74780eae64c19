/*
 * COM-visible facade that exposes index and risk-free curve queries. Each method passes its own
 * reflection info, this instance, a provider method and its raw COM arguments to MakeComCallAsync,
 * then turns the outcome into an ITableResult with GetTableResult. The provider is resolved from
 * the container once for each instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.ComApi.Interfaces;

using RennoTra.Providers;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <summary>
    /// Предоставляет доступ к методам контроллера <see cref="T:Indicator"/>
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Indicator")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("C2B3D43B-7A3C-41F7-8218-7CA127749160")]
    public class IndicatorComApi : BaseComApi, IIndicatorComApi
    {
        /// <summary>
        /// Resolved when the object is constructed, so every call on one instance shares one
        /// provider.
        /// </summary>
        private readonly IIndicatorComProvider _provider = Container.Resolve<IIndicatorComProvider>();

        [Description("Возвращает индексы, в которые входит финансовый инструмент.")]
        public ITableResult GetIndexesBySecurity(object id, object dateFrom = null, object dateTo = null, bool isActive = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetIndexesBySecurity, id, dateFrom, dateTo, isActive).GetTableResult();

        [Description("Состав индексов по нескольким кодам")]
        public ITableResult GetIndexConstituents(object ids, object dateFrom = null, object dateTo = null, bool isActive = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetIndexConstituentsAsync, ids, dateFrom, dateTo, isActive).GetTableResult();

        /// <summary>
        /// A lambda wraps GetIndexesAsync here because it is called with no arguments.
        /// </summary>
        [Description("Cправочник индикаторов")]
        public ITableResult GetIndexes()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, () => _provider.GetIndexesAsync()).GetTableResult();

        /// <summary>
        /// numDecimals and dateType are forwarded as given; the defaults 4 and ACTUAL apply only
        /// when a COM caller leaves them out.
        /// </summary>
        [Description("Значения безрисковых кривых на дату")]
        public ITableResult GetRiskFree(object date, string curveCode, int numDecimals = 4, string dateType = "ACTUAL")
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRiskFreeAsync, date, curveCode, numDecimals, dateType).GetTableResult();
    }
}
