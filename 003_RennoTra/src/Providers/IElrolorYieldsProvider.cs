using System;
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models;
using Common;

namespace RennoTra.Providers
{
    /// <summary>
    /// Интерфейс для работы с доходностями ELROLOR
    /// </summary>
    public interface IElrolorYieldsProvider
    {
        /// <summary>
        /// Асинхронный метод получения данных доходностей
        /// </summary>
        Task<BondYieldsFieldsEx> GetDataAsync(EfirYieldsRequest request);

        /// <summary>
        /// Прогрев кэша
        /// </summary>
        Task<BondYieldsFieldsEx> WarmupCache(string id, DateTime date, BondYieldsMode? mode = null);

        /// <summary>
        /// Попытаться создать запрос
        /// </summary>
        bool TryCreateRequest(CallInfo call, out EfirYieldsRequest request);
        /// <summary>
        /// Возвращает статистическую доходность для инструментов по выбранным датам
        /// </summary>
        /// <param name="instrumenCodes">Массив кодов инструментов</param>
        /// <param name="date">Дата в timestamp </param>
        Task<IEnumerable<BondYieldsFieldsEx>> GetYieldsAsync(TypedId[] instrumenCodes, DateTime date);
    }
}
