/*
 * Exposes SPPI testing results, criteria, parameter values and reference lists to COM. Raw
 * arguments are forwarded to async methods of the provider resolved from Container, and each
 * outcome is converted with GetTableResult.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using DataHubAdapter;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using System.Reflection;
using RennoTra.Common;

namespace RennoTra
{
    [Description("Предоставляет доступ к методам контроллера SppiV2")]
    [Guid("52051966-B3A4-42B3-B7EC-B468D14377A1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SppiV2ComApi : BaseComApi, ISppiV2ComApi
    {
        /// <summary>
        /// Resolved once per instance; every method here uses it.
        /// </summary>
        private readonly ISppiV2ComProvider _provider = Container.Resolve<ISppiV2ComProvider>();

        /// <summary>
        /// calcDate is required; actualDate and testCriteriaIds default to null and are forwarded
        /// in that order.
        /// </summary>
        [Description("Возвращает результат SPPI-тестирования бумаг")]
        public ITableResult GetTestingResult(object instrumentTypedIds, object calcDate, object actualDate = null, object testCriteriaIds = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTestingResultAsync, instrumentTypedIds, calcDate, actualDate, testCriteriaIds).GetTableResult();

        /// <summary>
        /// This and GetParamsList take no arguments.
        /// </summary>
        [Description("Возвращает справочник критериев, на основании которых рассчитывается итоговый результат SPPI-тестирования")]
        public ITableResult GetCriteriaList()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCriteriaListAsync).GetTableResult();

        /// <summary>
        /// Same instrument and date arguments as GetTestingResult, without the criteria filter.
        /// </summary>
        [Description("Возвращает значения параметров, на основании которых рассчитываются критерии при проведении SPPI-тестирования")]
        public ITableResult GetParamsValue(object instrumentTypedIds, object calcDate, object actualDate = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetParamsValueAsync, instrumentTypedIds, calcDate, actualDate).GetTableResult();

        [Description("Возвращает справочник параметров, на основании которых рассчитываются критерии при SPPI-тестировании")]
        public ITableResult GetParamsList()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetParamsListAsync).GetTableResult();

        /// <summary>
        /// filter uses a plain C# default of null.
        /// </summary>
        [Description("Возвращает справочник ковенантов с указанием результатов классификации")]
        public ITableResult GetCovenantList(string filter = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCovenantListAsync, filter).GetTableResult();
    }
}
