using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.CustomScoring;
using Efir.DataHub.Models.Models.Report;
using Efir.DataHub.Models.Requests.V2.Report;
using Efir.DataHub.Models.Requests.V2.Scoring;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс методов объекта "Пользовательская отчетность"
    /// </summary>
    public interface ICustomReportsApi
    {
        /// <summary>
        /// Загрузить РСБУ-файл отчета с показателями в описательном формате
        /// </summary>
        /// <param name="request">Параметры загрузки РСБУ-файла отчета</param>
        /// <returns>Результат загрузки РСБУ-файла отчета</returns>
        Task<IQueryResult<CustomReportUploadResponse>> UploadRsbuAsync(CustomReportUploadRequest request);

        /// <summary>
        /// Загрузить МСФО-файл отчета с показателями в описательном формате
        /// </summary>
        /// <param name="request">Параметры загрузки МСФО-файла отчета</param>
        /// <returns>Результат загрузки МСФО-файла отчета</returns>
        Task<IQueryResult<CustomReportUploadResponse>> UploadMsfoAsync(CustomReportUploadRequest request);

        /// <summary>
        /// Удалить пользовательскую РСБУ-отчетность
        /// </summary>
        /// <param name="id">Идентификатор загруженной в DataHub отчетности</param>
        /// <returns>Результат удаления пользовательской РСБУ-отчетности</returns>
        Task<IQueryResult<CustomReportDeleteResponse>> DeleteRsbuAsync(string id);

        /// <summary>
        /// Удалить пользовательскую МСФО-отчетность
        /// </summary>
        /// <param name="id">Идентификатор загруженной в DataHub отчетности</param>
        /// <returns>Результат удаления пользовательской МСФО-отчетности</returns>
        Task<IQueryResult<CustomReportDeleteResponse>> DeleteMsfoAsync(string id);

        /// <summary>
        /// Пользовательская отчетность (МСФО)
        /// </summary>
        /// <param name="request">Параметры запроса пользовательской отчетности</param>
        /// <returns>Пользовательская отчетность (МСФО)</returns>
        Task<IQueryResult<CustomMsfoReportFieldsEx>> GetMsfoCustomReportAsync(CustomReportRequest request);

        /// <summary>
        /// Пользовательская отчетность (РСБУ)
        /// </summary>
        /// <param name="request">Параметры запроса пользовательской отчетности</param>
        /// <returns>Пользовательская отчетность (РСБУ)</returns>
        Task<IQueryResult<CustomRsbuReportFieldsEx>> GetRsbuCustomReportAsync(CustomReportRequest request);

        /// <summary>
        /// Список пользовательской отчетности (РСБУ)
        /// </summary>
        /// <param name="request">Параметры запроса списка пользовательской отчетности</param>
        /// <returns>Список пользовательской отчетности (РСБУ)</returns>
        Task<IQueryResult<IEnumerable<CustomReportListFields>>> GetCustomRsbuReportListAsync(CustomReportListRequest request);

        /// <summary>
        /// Список пользовательской отчетности (МСФО)
        /// </summary>
        /// <param name="request">Параметры запроса списка пользовательской отчетности</param>
        /// <returns>Список пользовательской отчетности (МСФО)</returns>
        Task<IQueryResult<IEnumerable<CustomReportListFields>>> GetCustomMsfoReportListAsync(CustomReportListRequest request);

        /// <summary>
        /// Статус пользовательской отчетности
        /// </summary>
        /// <param name="filter">Получение данных по id, inn, reportType, periodType, year, quarter, month, status</param>
        /// <returns>Статус пользовательской отчетности</returns>
        Task<IQueryResult<IEnumerable<CustomReportStatusFields>>> GetCustomReportStatusAsync(string filter);

        /// <summary>
        /// Выполнить расчет пользовательской скоринговой оценки эмитента
        /// </summary>
        /// <param name="request">Параметры расчета пользовательской скоринговой оценки</param>
        /// <returns>Скоринговая оценка эмитента</returns>
        Task<IQueryResult<CustomScoringCalculateResponse>> CalculateCustomScoringAsync(CustomScoringCalculateRequest request);

        /// <summary>
        /// Скоринговая оценка эмитента
        /// </summary>
        /// <param name="request">Параметры запроса пользовательской скоринговой оценки</param>
        /// <returns>Скоринговая оценка эмитента</returns>
        Task<IQueryResult<IEnumerable<CustomScoringFields>>> GetCustomScoringAsync(CustomScoringRequest request);

        /// <summary>
        /// Скоринговая оценка эмитента с расширенной информацией
        /// </summary>
        /// <param name="request">Параметры запроса пользовательской скоринговой оценки</param>
        /// <returns>Скоринговая оценка эмитента с расширенной информацией</returns>
        Task<IQueryResult<IEnumerable<CustomScoringExtFields>>> GetCustomScoringExtAsync(CustomScoringRequest request);
    }
}
