using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace RennoTra.Providers
{
    /// <summary>
    /// Liquidity rating inputs. Clear suggests the implementation keeps state between calls.
    /// </summary>
    public interface ILiqRatingParamsProvider
    {
        /// <summary>
        ///  Получение показателей инструментов для построения рейтинга ликвидности
        /// </summary>
        /// <param name="typedIds">массив HubIds инструментов</param>
        /// <param name="date">дата расчета</param>
        /// <returns>Показатели инструментов для построения рейтинга ликвидности</returns>
        Task<IEnumerable<LiquidityRatingFields>> GetLiqRatingParamsAsync(TypedId[] typedIds, DateTime date);
        void Clear();
    }
}
