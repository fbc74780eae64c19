namespace DataHubAdapter.Extensions
{
    using BondCalculator.AccruedInterest.Models;
    using Efir.DataHub.Models.Requests.V2;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// запрос - список плавающих купонов за период
    /// </summary>
    public class FloatersOnPeriodPagedRequest : PagedRequest
    {
        /// <summary>
        /// Идентификаторы ценных бумаг
        /// </summary>
        public IEnumerable<long> FintoolIds { get; set; }

        /// <summary>
        /// Дата начала периода
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// Дата окончания периода
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Роунд
        /// </summary>
        public bool UseRounding { get; set; } = true;

        /// <summary>
        /// Дата расчета денежных потоков
        /// </summary>
        public DateTime? CashFlowCalcDate { get; set; }

        /// <summary>
        /// Величина сдвига календаря
        /// </summary>
        public int ShiftDays { get; set; }

        /// <summary>
        /// Источник календаря
        /// </summary>
        public CalendarSource ShiftTypeSource { get; set; }

        /// <summary>
        /// Валюта выплаты купона
        /// </summary>
        public string TypeCurrency { get; set; }
    }
}
