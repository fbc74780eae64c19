namespace DataHubAdapter
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using BondCalculator.AccruedInterest.Models;
    using RennoTra.Models;

    /// <summary>
    /// Накопленный Купонный Доход
    /// </summary>
    public interface IAccruedInterestApi
    {
        /// <summary>
        /// Накопленный купонный доход на дату
        /// </summary>
        /// <param name="fintoolIds">
        /// Идентификаторы ценных бумаг
        /// </param>
        /// <param name="cashFlowCalcDate">
        /// Дата расчета денежных потоков
        /// </param>
        /// <param name="shiftDays">
        /// Величина сдвига календаря
        /// </param>
        /// <param name="shiftTypeSource">
        /// Источник календаря
        /// </param>
        /// <param name="typeCurrency">
        /// Валюта выплаты купона
        /// </param>
        /// <param name="useRounding">
        /// Роунд
        /// </param>
        /// <returns>
        /// Список накопленного купонного дохода
        /// </returns>
        Task<IQueryResult<IEnumerable<AccruedInterestRecordEx>>> AccruedInterestOnDateAsync(IEnumerable<long> fintoolIds,
            DateTime? cashFlowCalcDate = null,
            int shiftDays = 0,
            CalendarSource shiftTypeSource = default,
            string typeCurrency = null,
            bool useRounding = true);

        /// <summary>
        /// Накопленный купонный доход на период
        /// </summary>
        /// <param name="fintoolIds">
        /// Идентификаторы ценных бумаг
        /// </param>
        /// <param name="endPeriodDate">
        /// Дата окончания периода
        /// </param>
        /// <param name="cashFlowCalcDate">
        /// Дата расчета денежных потоков
        /// </param>
        /// <param name="shiftDays">
        /// Величина сдвига календаря
        /// </param>
        /// <param name="shiftTypeSource">
        /// Источник календаря
        /// </param>
        /// <param name="typeCurrency">
        /// Валюта выплаты купона
        /// </param>
        /// <param name="useRounding">
        /// Роунд
        /// </param>
        /// <returns>
        /// Список накопленного купонного дохода
        /// </returns>
        Task<IQueryResult<IEnumerable<AccruedInterestRecordEx>>> AccruedInterestOnPeriodAsync(IEnumerable<long> fintoolIds,
            DateTime endPeriodDate,
            DateTime? cashFlowCalcDate = null,
            int shiftDays = 0,
            CalendarSource shiftTypeSource = default,
            string typeCurrency = null,
            bool useRounding = true);

        /// <summary>
        /// Плавающие купоны в заданный период
        /// </summary>
        /// <param name="fintoolIds">Список идентификаторов финансовых инструментов</param>
        /// <param name="beginDate">Дата начала периода</param>
        /// <param name="endDate">Дата окончания периода</param>
        /// <param name="cashFlowCalcDate">
        /// Дата расчета денежных потоков по плавающим купонам
        /// </param>
        /// <param name="shiftDays">
        /// Сдвиг выплаты купонов на заданное количество рабочих дней по календарю
        /// </param>
        /// <param name="shiftTypeSource">
        /// Источник календаря Нерабочих дней
        /// </param>
        /// <param name="typeCurrency">
        /// Валюта выплаты купона
        /// </param>
        /// <param name="useRounding">
        /// Округлять сумму выплат до копеек включительно
        /// </param>
        Task<IQueryResult<IEnumerable<FloatersOnPeriodRecordEx>>> FloatersOnPeriodAsync(
            IEnumerable<long> fintoolIds,
            DateTime? beginDate = null,
            DateTime? endDate = null,
            DateTime? cashFlowCalcDate = null,
            int shiftDays = 0,
            CalendarSource shiftTypeSource = default,
            string typeCurrency = null,
            bool useRounding = true);
    }
}
