using System;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс клиента DataHub
    /// </summary>
    public interface IClientAdapter
    {
        /// <summary>
        /// Создание модуля модели DataHub
        /// </summary>
        /// <typeparam name="T">Тип модуля модели DataHub</typeparam>
        /// <returns>Объект модуля модели DataHub</returns>
        T CreateApi<T>() where T : BaseAdapter;

        /// <summary>
        /// Создание модуля модели DataHub
        /// </summary>
        /// <param name="type">Тип объекта</param>
        /// <returns>Объект класса <paramref name="type"/> </returns>
        object CreateApi(Type type);

        /// <summary>
        /// Ручное переподключение клиента к серверу, если был обрыв связи
        /// </summary>
        Task<bool> Reconnect();

        /// <summary>
        /// Проверка, доступен ли сервер для запросов
        /// </summary>
        bool IsConnectionAvailable();

        /// <summary>
        /// Проверка, доступны ли настройки соединения с сервером для запросов
        /// </summary>
        bool IsConnectionSettingsAvailable();
        /// <summary>
        /// Получает токен аутентификации
        /// </summary>
        /// <returns> Токен аутентификации</returns>
        Task<string> GetValidTokenAsync();
    }
}
