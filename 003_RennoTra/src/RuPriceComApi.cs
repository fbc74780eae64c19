/*
 * Exposes the RuPrice history request to COM, forwarding raw arguments to the provider resolved
 * from Container at construction.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Common;

using RennoTra.Providers;

using BridaZo.Common;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;
using Efir.DataHub.Models.Models.RUPrice;

namespace RennoTra
{
    [Description("Предоставляет доступ к методам контроллера RuPrice")]
    [Guid("16924B2A-E0DB-4FDF-8E2D-D33100FB89D2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class RuPriceComApi : BaseComApi, IRuPriceComApi
    {
        private readonly IRuPriceComProvider _provider = Container.Resolve<IRuPriceComProvider>();

        /// <summary>
        /// All four arguments are optional and null by default. The lambda takes TypedId[] ids,
        /// nullable dates and a nullable RuPriceHistoryMethodVersion, then passes them to
        /// GetHistoryAsync in that order.
        /// </summary>
        [Description("Позволяет получить таблицу с историческими данными по одному или нескольким инструментам за заданный период времени")]
        public ITableResult GetHistory([Optional, DefaultParameterValue(null)] object instrumentIds, [Optional, DefaultParameterValue(null)] object dateFrom, [Optional, DefaultParameterValue(null)] object dateTo, [Optional, DefaultParameterValue(null)] object version)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (TypedId[] ids, DateTime? from, DateTime? to, RuPriceHistoryMethodVersion? v) => _provider.GetHistoryAsync(ids, from, to, v),
                instrumentIds, dateFrom, dateTo, version).GetTableResult();
    }
}
