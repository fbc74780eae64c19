namespace DataHubAdapter
{
    using Efir.DataHub.Models.Models.Account;
    using System.Threading.Tasks;

    /// <summary>
    /// Методы работы с абонементом
    /// </summary>
    public interface IAccountApi
    {
        /// <summary>
        /// Получение статуса абонемента
        /// </summary>
        Task<IQueryResult<SubscriptionResponse>> SubscriptionAsync();
    }
}
