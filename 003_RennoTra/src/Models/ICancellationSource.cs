using System.Threading;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс контекста отмены выполнения Re-задач для текущего потока.
    /// Создает CancellationTokenSource, доступ к нему и его уничтожение.
    /// </summary>
    public interface ICancellationSource
    {
        /// <summary>
        /// Создает CancellationTokenSource и возвращает CancellationToken.
        /// </summary>
        /// <returns></returns>
        CancellationToken GetToken();

        /// <summary>
        /// Возвращает текущий CancellationToken.
        /// </summary>
        CancellationTokenSource GetActiveToken();

        /// <summary>
        /// Возвращает текущий CancellationToken и уничтожает его.
        /// </summary>
        CancellationTokenSource GetCancellation();

        /// <summary>
        /// Устанавливает таймаут, последующий после него вызов acitveToken.Cancel()
        /// </summary>
        /// <param name="seconds"></param>
        void SetTimout(int? seconds);
    }
}
