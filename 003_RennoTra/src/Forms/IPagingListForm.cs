using DataHubAdapter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Requests.V2;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма таблицы с пошаговой постраничной передачей запроса за блоками.
    /// </summary>
    public interface IPagingListForm : IConsoleForm
    {
        /// <summary>
        /// Выводит в окно диалоговых сообщений checkbox 'Выводить страницы сразу' (поведение по умолчанию, и checkbox показывается).
        /// Если Visible == true, данный checkbox не выводится, и данные сразу выводятся в Excel.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Контекст приложения.
        /// </summary>
        int ParentHwnd { get; }

        /// <summary>
        /// Добавить команду с постраничностью
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="commandName"></param>
        /// <param name="worksheetName">Если null, выводит на текущий лист, иначе на указанный</param>
        /// <param name="fetch">Метод запроса, как правило дата-провайдер</param>
        /// <param name="request"></param>
        /// <param name="finishPaging">Метод, который выполняется в конце</param>
        void AddPaging<TRequest, TResponse>(string commandName,
            string worksheetName,
            Func<TRequest, CancellationToken?, Task<IQueryResult<IEnumerable<TResponse>>>> fetch,
            TRequest request,
            Action<IQueryResult<IEnumerable<TResponse>>> finishPaging)
           where TRequest : Request, IPagedRequest, new()
           where TResponse : class, IPagingBase;
    }
}
