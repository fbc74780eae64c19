/*
 * COM-visible contract for SPPI testing. It offers criteria and parameter reference lists,
 * per-instrument parameter values and test results, and a covenant list with classification
 * results. Every call returns an ITableResult.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    [Guid("AE625F0D-F3C3-4940-BA8F-24FB18D89C61")]
    [ComVisible(true)]
    public interface ISppiV2ComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Возвращает результат SPPI-тестирования бумаг")]
        ITableResult GetTestingResult(object instrumentTypedIds, object calcDate, object actualDate = null
            , object testCriteriaIds = null);

        [Description("Возвращает справочник критериев, на основании которых рассчитывается итоговый результат SPPI-тестирования")]
        ITableResult GetCriteriaList();

        [Description("Возвращает значения параметров, на основании которых рассчитываются критерии при проведении SPPI-тестирования")]
        ITableResult GetParamsValue(object instrumentTypedIds, object calcDate, object actualDate = null);

        [Description("Возвращает справочник параметров, на основании которых рассчитываются критерии при SPPI-тестировании")]
        ITableResult GetParamsList();

        [Description("Возвращает справочник ковенантов с указанием результатов классификации")]
        ITableResult GetCovenantList(string filter = null);
    }
}
