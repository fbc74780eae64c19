/*
 * COM-visible VaR surface. A portfolio built from a range by GetVarPortfolio is used for
 * revaluation, VaR-exceedance counting and trading history. IVarPortfolio exposes its rows by
 * index and by enumeration, and each row holds Isin, Type, exchange id, quantity and price.
 */
using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [Guid("9245f731-c5da-11ea-8d9e-00155d642227")]
    [ComVisible(true)]
    public interface IVarComApi
    {
        [Description("Переоценка портфеля")]
        double GetRevaluation(object portfolio, object date, double alpha, int tVar, bool curRisk);

        [Description("Расчет величины X, числа превышений переоценки портфеля над VaR на заданной глубине")]
        double GetAdjustedVarError(object portfolio, int depth, object date, double alpha, bool curRisk);

        [Description("Создает портфель инструментов из указанного диапазона")]
        IVarPortfolio GetVarPortfolio(object source);

        [Description("Выгружает историю торгов по портфелю")]
        ITableResult GetArchiveHistory(IVarPortfolio portfolio, DateTime from, DateTime to, string step = "D", string sort = "TIME=D",
            bool official = false);

        ITemplatesTelemetry TemplatesTelemetry { get; }
    }

    [Guid("A8615CDA-B34E-4E37-A9DE-A024E942288C")]
    [ComVisible(true)]
    [Description("Портфель инструментов для расчета Var & ES")]
    public interface IVarPortfolio: RennoTra.Models.IVarPortfolio<IVarPortfolioRow>, System.Collections.IEnumerable
    {
        [Description("Возвращает элемент портфеля по номеру")]
        IVarPortfolioRow Item(int index);

        /// <summary>
        /// Count and GetEnumerator are redeclared with new because COM clients see only members
        /// declared directly on this interface, not those of its base interfaces.
        /// </summary>
        [Description("Количество элементов")]
        new int Count { get; }

        [Description("Возвращает объект Enumerator")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    [Guid("5A908287-D75A-4909-8E9E-D839819326BC")]
    [ComVisible(true)]
    public interface IVarPortfolioRow: RennoTra.Models.IVarPortfolioRow
    {
        String Isin { get; set; }

        String Type { get; set; }

        int ExchId { get; set; }

        int Qty { get; set; }

        double Price { get; set; }
    }
}
