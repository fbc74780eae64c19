/*
 * COM-visible contract for the market risk template. It covers importing form 634 for one bank or
 * for several, setting up the multi-bank layout, adding a currency to the summary report, reading
 * a worksheet into an ITableResult and running a stress test.
 */
using System;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("ED615EBC-D4C7-44BA-9A95-BFBD582B10E1")]
    public interface IMarketRisk
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [System.ComponentModel.Description("Импортирует форму 634 в шаблон расчета рыночных рисков")]
        void ImportForm634(string fileName = null);

        /// <summary>
        /// Unlike ImportForm634, this variant takes a bank index and name and returns an int.
        /// </summary>
        [System.ComponentModel.Description("Импортирует форму 634 в шаблон расчета рыночных рисков с поддержкой нескольких банков")]
        int MultiImportForm634(string filename, int bankIndex, string bankName);

        [System.ComponentModel.Description("Настраивает шаблон расчета рыночных рисков с поддержкой нескольких банков")]
        void SetupMultibank();

        [System.ComponentModel.Description("Добавляет в сводный отчет шаблона расчета рыночных рисков новую валюту")]
        void AddCurrencyInReport(string currencyCode);

        [System.ComponentModel.Description("Импортирует отчет ЦБ РФ в TableResult")]
        ITableResult ImportCBReport(object worksheet);

        /// <summary>
        /// pfiRange is made optional through the Optional and DefaultParameterValue attributes.
        /// This lets an optional argument sit before required ones, which C# default-value syntax
        /// would not allow, and lets COM callers skip it. The result comes back as an
        /// IStressTestResult rather than a table.
        /// </summary>
        [System.ComponentModel.Description("Рассчитывает стресс-тест")]
        IStressTestResult CalculateStressTest(object portfolioRange, [Optional][DefaultParameterValue(null)] object pfiRange, object scenariosRange, object date, object edition, object instrumentTypes, object pfiTypes, object gBondTypes, object cBondTypes, object shareTypes, object moneyTypes);
    }
}
