using RennoTra.Models;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Requests.V2.Emitent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using System;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс методов объекта Эмитент
    /// </summary>
    public interface IEmitentApi
    {
        /// <summary>
        /// Получить классификацию эмитента
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Классификация эмитента</returns>
        Task<IQueryResult<IEnumerable<EmitentClassificationFields>>> GetClassificationAsync(EmitentClassificationRequest request);

        /// <summary>
        /// Найти эмитента по идентификатору ЕМИРАФЕР  id
        /// </summary>
        /// <param name="id">Идентификатор ЕМИРАФЕР id</param>
        /// <returns>Эмитент</returns>
        Task<IQueryResult<EmitentShortInfoFields>> FindEmitentAsync(long id);

        /// <summary>
        /// Получить список компаний
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Компании</returns>
        Task<IQueryResult<IEnumerable<CompaniesFields>>> GetCompaniesAsync(CompaniesRequest request);

        /// <summary>
        /// Получить список эмитентов
        /// </summary>
        /// <param name="request">Запрос списка эмитентов</param>
        /// <returns>Список эмитентов</returns>
        Task<IQueryResult<IEnumerable<EmitentsFields>>> GetEmitentListAsync(EmitentsRequest request);

        /// <summary>
        /// Получить расширенный список эмитентов
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Расширенный список эмитентов</returns>
        Task<IQueryResult<IEnumerable<EmitentsExtFields>>> GetEmitentListExtAsync(EmitentsExtRequest request);

        /// <summary>
        /// Найти эмитента по идентификатору ЕМИРАФЕР finincid
        /// </summary>
        /// <param name="fininstid">Идентификатор ЕМИРАФЕР finincid</param>
        /// <returns>Эмитент</returns>
        Task<IQueryResult<EmitentsFields>> GetEmitentAsync(long fininstid);

        /// <summary>
        /// Найти эмитентов по ИНН или ОГРН
        /// </summary>
        /// <param name="codes">Коды</param>
        /// <returns>Эмитенты</returns>
        Task<IQueryResult<IEnumerable<EmitentShortInfoFieldsEx>>> FindEmitentsAsync(IEnumerable<string> codes);
        
        /// <summary>
        /// Считать отчетность эмитента
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Отчетность эмитента</returns>
        Task<IQueryResult<IEnumerable<MsfoReportFieldsEx>>> GetMsfoReportAsync(MsfoReportRequestEx request);

        /// <summary>
        /// Список отчетов МСФО-файлов для эмитента
        /// </summary>
        /// <param name="request">Параметры запроса списка отчетов МСФО-файлов для эмитента</param>
        /// <returns>Список отчетов МСФО-файлов для эмитента</returns>
        Task<IQueryResult<IEnumerable<MsfoReportListFieldsEx>>> GetMsfoReportListAsync(MsfoReportListRequest request);

        /// <summary>
        /// Считать отчетность эмитента
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Отчетность эмитента</returns>
        Task<IQueryResult<IEnumerable<RsbuReportFieldsEx>>> GetRsbuReportAsync(RsbuReportRequestEx request);

        /// <summary>
        /// Список отчетов РСБУ-файлов для эмитента
        /// </summary>
        /// <param name="request">Параметры запроса списка отчетов РСБУ-файлов для эмитента</param>
        /// <returns>Список отчетов РСБУ-файлов для эмитента</returns>
        Task<IQueryResult<IEnumerable<RsbuReportListFieldsEx>>> GetRsbuReportListAsync(RsbuReportListRequest request);

        /// <summary>
        /// Значения скорингового балла
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Значения скорингового балла</returns>
        Task<IQueryResult<IEnumerable<ScoringFields>>> GetScoringAsync(ScoringRequest request);

        /// <summary>
        /// Расширенные скоринговые оценки эмитентов
        /// </summary>
        /// <param name="request">Параметры запроса расширенной скоринговой оценки</param>
        /// <returns>Расширенные скоринговые оценки эмитентов</returns>
        Task<IQueryResult<IEnumerable<ScoringExtFields>>> GetScoringExtAsync(ScoringExtRequest request);

        /// <summary>
        /// Признаки расширенных скоринговых оценок эмитентов
        /// </summary>
        /// <returns>Признаки расширенных скоринговых оценок эмитентов</returns>
        Task<IQueryResult<IEnumerable<T>>> ScoringExtFieldsAsync<T>() where T : ScoringExtFieldsFields;

        /// <summary>
        /// Повышающие и понижающие коэффициенты PIT
        /// </summary>
        /// <param name="request">Параметры повышающих и понижающих коэффициентов</param>
        /// <returns>Повышающие и понижающие коэффициенты PIT</returns>
        Task<IQueryResult<PitCoefficientResponse>> PitCoefficientAsync(PitCoefficientRequest request);

        /// <summary>
        /// Информация о KMV-расчетах по эмитенту
        /// </summary>
        /// <param name="request">Параметры KMV-расчетов по эмитенту</param>
        /// <returns>Информация о KMV-расчетах по эмитенту</returns>
        Task<IQueryResult<IEnumerable<KmvEmitentDatesFields>>> KmvEmitentDatesAsync(KmvEmitentDatesRequest request);

        /// <summary>
        /// Перечень ECASH_ID компаний, по которым выполняется KMV-расчет
        /// </summary>
        /// <returns>Перечень ECASH_ID компаний, по которым выполняется KMV-расчет</returns>
        Task<IQueryResult<long[]>> KmvEmitentsAsync();

        /// <summary>
        /// KMV-PD
        /// </summary>
        /// <param name="request">Параметры KMV-PD</param>
        /// <returns>KMV-PD</returns>
        Task<IQueryResult<IEnumerable<KmvPdFields>>> KmvPdAsync(KmvPdRequest request);

        /// <summary>
        /// PD мультипликаторы
        /// </summary>
        /// <returns>PD мультипликаторы</returns>
        Task<IQueryResult<IEnumerable<TResponse>>> GetPDMultipliersAsync<TResponse>() where TResponse : PDMultipliersFields;

        /// <summary>
        /// Запросить историю изменения оценки эмитента
        /// </summary>
        /// <param name="request">Параметры списка истории изменения оценки</param>
        /// <returns>История изменения оценки эмитента</returns>
        Task<IQueryResult<IEnumerable<ScoringHistoryFields>>> GetScoringHistoryAsync(ScoringHistoryRequest request);

        /// <summary>
        /// Запросить весы скорингового балла
        /// </summary>
        /// <param name="request">Параметры списка весов скорингового балла</param>
        /// <returns>весы скорингового балла</returns>
        Task<IQueryResult<IEnumerable<ScoringCoeffWeightsFields>>> GetScoringCoeffWeightsAsync(ScoringCoeffWeightsRequest request);

        /// <summary>
        /// Запросить статистику изменения скорингового балла по месяцам
        /// </summary>
        /// <param name="request">Параметры списка статистики изменения скорингового балла</param>
        /// <returns>статистика изменения скорингового балла</returns>
        Task<IQueryResult<IEnumerable<ScoringStatsFields>>> GetScoringStatsAsync(ScoringStatsRequest request);

        /// <summary>
        /// Запросить скорингового балла в сравнении по отрасли за период
        /// </summary>
        /// <param name="request">Параметры списка истории изменения оценки</param>
        /// <returns>скоринговый балл в сравнении по отрасли за период</returns>
        Task<IQueryResult<IEnumerable<ScoringScaleFields>>> GetScoringScaleAsync(ScoringScaleRequest request);

        /// <summary>
        /// Статистика распределения расширенных оценок по дате
        /// </summary>
        /// <param name="request">Запрос статистики распределения расширенных оценок по дате</param>
        /// <returns>Статистика распределения расширенных оценок по дате</returns>
        Task<IQueryResult<IEnumerable<ScoringExtStatsFields>>> GetScoringStatsExtAsync(ScoringExtStatsRequest request);

        /// <summary>
        /// Запросить история весов секторов экономики
        /// </summary>
        /// <param name="request">Параметры списка истории весов секторов экономики</param>
        /// <returns>История весов секторов экономики</returns>
        Task<IQueryResult<IEnumerable<ScoringSectorWeightsFields>>> GetScoringSectorWeightsAsync(ScoringSectorWeightsRequest request);

        /// <summary>
        /// Запросить матрицу смены рейтингов
        /// </summary>
        /// <param name="request">Запрос матрицы смены рейтингов</param>
        /// <returns>Матрица смены рейтингов</returns>
        Task<IQueryResult<ScoringSlopesResponse>> GetScoringSlopesAsync(ScoringSlopesRequest request);

        /// <summary>
        /// Запросить фактор-таблицу скорингового балла
        /// </summary>
        /// <param name="request">Параметры списка фактор-таблицы скорингового балла</param>
        /// <returns>фактор-таблица скорингового балла</returns>
        Task<IQueryResult<ScoringTransformantsResponse>> GetScoringTransformantsAsync(ScoringTransformantsRequest request);

        /// <summary>
        /// Запросить списка расширенных истории скорингового балла
        /// </summary>
        /// <param name="request">Параметры списка расширенных истории скорингового балла</param>
        /// <returns>Список расширенных истории скорингового балла</returns>
        Task<IQueryResult<IEnumerable<ScoringExtHistoryFields>>> GetScoringExtHistoryAsync(ScoringExtHistoryRequest request);

        /// <summary>
        /// Получить Участники групп компаний по юр.лицам
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Участники групп компаний по юр.лицам</returns>
        Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> GetCompanyGroupMembersAsync(CompanyGroupMembersRequest request);

        /// <summary>
        /// Получить группы компаний по указанным юр.лицам
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Группы компаний по указанным юр.лицам</returns>
        Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> GetCompanyGroupsByInclusionsAsync(CompanyGroupsByInclusionsRequest request);

        /// <summary>
        /// Получить карточку эмитента
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Карточку эмитента</returns>
        Task<IQueryResult<IEnumerable<ProfileFields>>> GetProfileAsync(ProfileRequest request);

        /// <summary>
        /// Получить список информации о банкрутстве эмитентов
        /// </summary>
        /// <param name="request">Запрос списка о банкрутстве эмитентов</param>
        /// <returns>Список информации о банкрутстве эмитентов</returns>
        Task<IQueryResult<IEnumerable<BankruptListFields>>> GetBankruptListAsync(BankruptListRequest request);
        
        /// <summary>
        /// Получить список мультипликаторов
        /// </summary>
        /// <returns>Список мультипликаторов</returns>
        Task<IQueryResult<IEnumerable<MultipliersListFields>>> MultipliersListAsync();

        /// <summary>
        /// Получить мультипликаторы инструмента
        /// </summary>
        /// <param name="request">Запрос мультипликаторов</param>
        /// <returns>Мультипликаторы инструмента </returns>
        Task<IQueryResult<IEnumerable<MultipliersFieldsEx>>> GetMultipliersAsync(MultipliersRequest request);

        /// <summary>
        /// Получить статистику торгов по мультипликаторам за период
        /// </summary>
        /// <param name="fininstIds">Идентификатор эмитента</param>
        /// <param name="startDate">Дата с</param>
        /// <param name="endDate">Дата по</param>
        /// <returns>Статистика торгов по мультипликаторам за период</returns>
        Task<IQueryResult<IEnumerable<MultipliersTradeStatisticsFieldsEx>>> GetMultipliersTradeStatisticsAsync(IEnumerable<long> fininstIds, 
            DateTime? startDate, DateTime? endDate);

        /// <summary>
        /// Считать отчетность банка
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Отчетность банка</returns>
        Task<IQueryResult<IEnumerable<MsfoBankReportFieldsEx>>> MsfoBankReportAsync(MsfoReportRequestEx request);

        /// <summary>
        /// Список отчетов МСФО-файлов для банка
        /// </summary>
        /// <param name="request">Параметры запроса списка отчетов МСФО-файлов для банка</param>
        /// <returns>Список отчетов МСФО-файлов для банка</returns>
        Task<IQueryResult<IEnumerable<MsfoBankReportListFieldsEx>>> MsfoBankReportListAsync(MsfoReportListRequest request);

        /// <summary>
        /// Считать расширенную отчетность (IFRS)
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Расширенная отчетность (IFRS)</returns>
        Task<IQueryResult<IEnumerable<MsfoExtendedReportFieldsEx>>> MsfoExtendedReportAsync(MsfoReportRequestEx request);

        /// <summary>
        /// Список отчетов МСФО-файлов для расширенной отчетности (IFRS)
        /// </summary>
        /// <param name="fininstId">Идентификатор финансового инструмента emirafer_id</param>
        /// <returns>Список отчетов МСФО-файлов для расширенной отчетности (IFRS)</returns>
        Task<IQueryResult<IEnumerable<MsfoExtendedReportListFieldsEx>>> MsfoExtendedReportListAsync(long fininstId);
    }
}
