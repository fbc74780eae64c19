using System;
using System.ComponentModel;
using Autofac;
using Autofac.Features.AttributeFilters;
using Common;
using Common.RowExtensions;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions.Rating;

/// <summary>
/// Классы для под-надстройки работы с мультипликаторами
/// </summary>
internal class MultipliersFunction : BaseArrayFunction
{
    /// <summary>
    /// Company data is loaded only through this provider.
    /// </summary>
    private readonly IEmitentComProvider _emitentComProvider;

    #region Конструктор
    public MultipliersFunction(FunctionRequirements requirements, IEmitentComProvider emitentComProvider) : base(requirements)
    {
        _emitentComProvider = emitentComProvider;
    }
    #endregion

    #region Пользовательские функции
    /// <summary>
    /// Возвращает данные мультипликаторов по российским компаниям за период
    /// </summary>
    /// <param name="companyCodes">список кодов компаний (только TypedId.CompanyId)</param>
    /// <param name="startDate">дата начала периода</param>
    /// <param name="endDate">дата окончания периода</param>
    /// <param name="onlyUniqueValues">выводить значения только в дни из расчёта (true) или во все дни (false)</param>
    /// <param name="fields">поля объекта ответа, которые будут использоваться при выводе</param>
    [ExcelFunction(Description = "Возвращает данные мультипликаторов по российским компаниям за период", Category = "EFIR Functions", IsVolatile = false)]
    public object Multipliers([ExcelArgument(Name = "Company Code", Description = "Идентификаторы компаний (список через запятую, массив, ссылка на диапазон)")] object companyCodes,
        [ExcelArgument(Name = "Start Date", Description = "Дата начала периода (необязательный)"), DefaultValue(null)] object startDate,
        [ExcelArgument(Name = "End Date", Description = "Дата окончания периода (необязательный)"), DefaultValue(null)] object endDate,
        [ExcelArgument(Name = "Only unique values", Description = "Выводить значения мультипликаторов только в дни их расчёта (необязательный)"), DefaultValue(false)] object onlyUniqueValues,
        [ExcelArgument(Name = "Fields", Description = "Выводимые поля"), AcceptableModel(typeof(MultipliersFieldsEx))] object fields)
    {
        // Unlike the Info functions, this uses PrepareCall and returns prepared.Error directly
        // instead of producing an error report.
        var prepared = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), new[] { companyCodes, startDate, endDate, onlyUniqueValues, fields });
        if (prepared.HasError)
        {
            return prepared.Error;
        }
        
        // Builds a MultipliersRequest from the parsed arguments; on failure, the error is reported
        // from req.
        if (!prepared.TryCreateRequest<MultipliersRequest>(out var req))
        {
            return ErrorReport(req);
        }
        // The order check applies only when both dates are supplied. An open-ended range is passed
        // through, and equal dates are allowed.
        if (req.StartDate != null && req.EndDate != null && req.StartDate > req.EndDate)
        {
            return GenericError(prepared, "Дата окончания должна быть больше даты начала");
        }
        return ReturnCall(prepared, () =>
        {
            // The async call runs on the thread pool and is blocked on with Result, so any
            // exception surfaces wrapped in an AggregateException inside ReturnCall.
            var list = System.Threading.Tasks.Task.Run(() => _emitentComProvider.GetMultipliersByCompaniesAsync(req.CompanyCodes, req.StartDate, req.EndDate, req.OnlyUniqueValues)).Result;
            // A null list gives a load error. Otherwise, only the requested fields are laid out,
            // then extended to the caller's range.
            return ((list != null) ? list.GetValuesArray(req.Fields).ExtendArrayToRange(prepared) : GenericError(prepared, "Ошибка при загрузке данныx мультипликаторов"));
        });
    }

    /// <summary>
    /// Параметры для множества компаний по кодам
    /// </summary>
    private class MultipliersRequest : ExcelInvokeParams
    {
        /// <summary>
        /// Типизированные коды компаний
        /// </summary>
        public TypedId[] CompanyCodes { get; set; }
        /// <summary>
        /// Дата начала периода
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// Дата окончания периода
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Выводить значения мультипликаторов только в дни их расчёта
        /// </summary>
        public bool OnlyUniqueValues { get; set; }
        /// <summary>
        /// Поля, которые будут использоваться при выводе
        /// </summary>
        public string[] Fields { get; set; }
    }
    #endregion //Пользовательские функции
}
