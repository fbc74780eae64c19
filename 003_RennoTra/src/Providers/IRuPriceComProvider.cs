namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RennoTra.Models;
    using Efir.DataHub.Models;
    using Efir.DataHub.Models.Models.RUPrice;

    /// <summary>
    /// Trading history provider.
    /// </summary>
    public interface IRuPriceComProvider
    {

        /// <summary>
        /// Метод запрашивает историю торгов по инструментам
        /// </summary>
        /// <param name="instrumentIds">Список фин.инструментов</param>
        /// <param name="dateFrom">Дата начала периода</param>
        /// <param name="dateTo">Дата окончания периода</param>
        /// <param name="version">Версия метода РУ; по умолчанию - последняя версия - RuPriceHistoryMethodVersion.last</param>
        /// <param name="fields">Список требуемых полей</param>
        /// <returns>Результат работы метода</returns>
        Task<IEnumerable<HistoryFieldsEx>> GetHistoryAsync(TypedId[] instrumentIds, DateTime? dateFrom = null, DateTime? dateTo = null,
            RuPriceHistoryMethodVersion? version = RuPriceHistoryMethodVersion.last,
            IEnumerable<string> fields = null);
    }


}
