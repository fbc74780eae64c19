/*
 * Declares paged request types that carry a security identifier, a date range and nullable page
 * number and page size, plus a derived type that adds a count and a calculation date. The empty
 * subclasses add no members of their own; each only gives one request kind its own type.
 */
namespace DataHubAdapter.Extensions
{
    using System;
    using Efir.DataHub.Models.Requests.V2;

    /// <summary>
    /// Bас
    /// </summary>
    public class NccPagedRequest : Request, IPagedRequest
    {
        /// <summary>ИД Ценной Бумаги</summary>
        public long? FintoolId { get; set; }

        /// <summary>Дата Начала</summary>
        public DateTime? StartDate { get; set; }

        /// <summary>ДатаОкончания</summary>
        public DateTime? EndDate { get; set; }

        /// <summary>номер страницы</summary>
        public int? pageNum { get; set; }

        /// <summary>размер страницы</summary>
        public int? pageSize { get; set; }
    }

    /// <summary>
    /// Bас
    /// </summary>
    public class NccPagedCountRequest : NccPagedRequest
    {
        /// <summary>
        /// Количество
        /// </summary>
        public int? count { get; set; }

        /// <summary>
        /// Дата расчёта
        /// </summary>
        public DateTime? Date { get; set; }
    }

    /// <summary>
    /// Derives straight from the base paged type, so unlike its empty siblings it has no count or
    /// Date field.
    /// </summary>
    public class NccMarketRiskRequest : NccPagedRequest { }

    public class NccIndicativeRiskCurrencyRequest : NccPagedCountRequest { }

    public class NccIndicativeRiskFondRequest : NccPagedCountRequest { }

    public class NccMarketRiskCurrencyRequest : NccPagedCountRequest {}

    /// <summary>
    /// Has no access modifier, so it is internal and can be used only inside this assembly.
    /// </summary>
    class NccPercentRiskCurrencyRequest : NccPagedCountRequest { }

    class NccPercentRiskFondRequest : NccPagedCountRequest { }

    public class NccMarketRiskFondRequest : NccPagedCountRequest { }

}
