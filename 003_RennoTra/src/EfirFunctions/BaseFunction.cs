/*
 * Common base for the add-in's Excel worksheet functions. PrepareCall gathers the caller cell, its
 * A1 address and telemetry into a CallInfo, or returns one carrying an error when in the Function
 * Wizard or when DataHub connection settings are missing. ReturnCall and ReturnCallAsync then run
 * the data fetch, either inline or through ExcelAsyncUtil depending on the AsyncServerCalls
 * setting. They turn exceptions and call errors into Excel error values, log through ErrorReport
 * and then run the sheet operations queued on the CallInfo. Most error helpers log a message
 * prefixed by ErrorPrefix and return #VALUE!.
 */
using Common;
using RennoTra.Helpers;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Operations;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    internal class BaseFunction
    {
        /// <summary>
        /// Excel's grid limits are 16384 columns and 1048576 rows.
        /// </summary>
        internal const int EXCEL_MAX_COLUMNS_COUNT = 16384;
        internal const int EXCEL_MAX_ROWS_COUNT = 1048576;
        internal const string RUB = "RUB";
        private readonly IExcelCaller _excel;
        private readonly DataHubAdapter.IClientAdapter _session;
        private readonly IAppSettings _settings;
        private readonly IAddInLogger _logger;

        public const string EfirFunctionsCategory = "EFIR Functions";
        public const string BridaZoFunctionsCategory = "BRIDAZO Functions";
        public const string EfirHelpersCategory = "EFIR Helpers";

        public BaseFunction(FunctionRequirements requirements)
        {
            _excel = requirements.Excel;
            _session = requirements.Session;
            _settings = requirements.Settings;
            _logger = requirements.Logger;
            Cancellation = requirements.Cancellation;
        }

        /// <summary>
        /// Not read in this class; it is only exposed to subclasses.
        /// </summary>
        protected ICancellationSource Cancellation { get; }
        
        /// <summary>
        /// Every warning on the request is logged first. With no Error, returnValue passes through
        /// unchanged. Otherwise the Error is logged and #VALUE! replaces returnValue, so a result
        /// computed despite an error is discarded.
        /// </summary>
        protected object ErrorReport(ExcelInvokeParams request, object returnValue = null)
        {
            if (request.Warnings.HasAny())
            {
                request.Warnings.ForEach(w => _logger.Warn(BaseParamsParser.ErrorPrefix(request.CallInfo) + " " + w));
            }

            if (request.Error.IsNone())
                return returnValue;

            _logger.Error(BaseParamsParser.ErrorPrefix(request.CallInfo) + " " + request.Error);
            return ExcelError.ExcelErrorValue;
        }
        
        /// <summary>
        /// A non-empty errMessage overrides callInfo.ErrorMsg, and the message is logged only when
        /// non-empty. The return is callInfo.Error, or #VALUE! when that is null, so it yields an
        /// error value even when nothing failed. ReturnCall below calls it only for the logging.
        /// </summary>
        protected object ErrorReport(CallInfo callInfo, string errMessage = null)
        {
            if (!errMessage.IsNone())
                callInfo.ErrorMsg = errMessage;
            if (!callInfo.ErrorMsg.IsNone())
                callInfo.Logger.Error(BaseParamsParser.ErrorPrefix(callInfo) + " " + callInfo.ErrorMsg);
            return callInfo.Error ?? ExcelError.ExcelErrorValue;
        }

        protected void MarkFunctionAsNonVolatile()
        {
            _excel.MarkFunctionAsNonVolatile();
        }

        protected ExcelReference GetPrecedentReference(ExcelReference cellReference, int rowOffset, int columnOffset)
        {
            return _excel.GetPrecedentReference(cellReference, rowOffset, columnOffset);
        }

        protected bool ActualDaysInMonth => _settings.ActualDaysInMonth;

        /// <summary>
        /// Returns early with a fresh CallInfo in two cases. Otherwise it replaces that object with
        /// the one CallInfoExt.PrepareCall builds from the method and arguments.
        /// </summary>
        protected CallInfo PrepareCall(MethodBase excelFunc, params object[] arguments)
        {
            var callInfo = new CallInfo(_logger);

            // While the Function Wizard evaluates the formula, the error is set to an empty string
            // and the method returns before any connection check, caller lookup or telemetry.
            if (_excel.IsInFunctionWizard)
            {
                callInfo.Error = "";
                return callInfo;
            }

            // Missing connection settings give #N/A.
            if (_session.IsConnectionSettingsAvailable() == false)
            {
                _logger.Error("Не указаны настройки соединения с DataHub");
                callInfo.Error = ExcelError.ExcelErrorNA;
                return callInfo;
            }
            
            callInfo = CallInfoExt.PrepareCall(excelFunc, _logger, arguments);
            callInfo.Caller = _excel.GetCaller();

            // A null caller only logs a warning and the call goes on; the workbook name below then
            // comes out null.
            if (callInfo.Caller == null)
            {
                _logger.Warn("Не удалось определить адрес вызывающей функции");
            }

            callInfo.Address = _excel.GetA1Address(callInfo.Caller);

            // Sheet names come back as "[Book]Sheet", and the text between the first brackets is
            // the workbook, e.g. "[Rates.xlsx]Sheet1" gives "Rates.xlsx". Any other form, a
            // non-string result or any exception yields null.
            string GetWorkbook()
            {
                if (callInfo.Caller == null)
                    return null;
                try
                {
                    var s = XlCall.Excel(XlCall.xlSheetNm, callInfo.Caller) as string;
                    return s.StartsWith("[") && s.Contains("]") ? s.Substring(1, s.IndexOf("]")-1) : null;
                }
                catch
                {
                    return null;
                }
            }
            
            // The workbook's template name and version tag the telemetry record for this function
            // call.
            var (workbook, version) = GlobalEventHandlers.GetTemplateNameVer(GetWorkbook());
            Telemetry.AddFunctionRecord(callInfo.CallFunction, false, workbook, version);

            return callInfo;
        }

        /// <summary>
        /// Argument parsing is skipped when preparation already failed, so the error set there is
        /// returned unchanged.
        /// </summary>
        protected CallInfo PrepareParsedCall(MethodBase excelFunc, params object[] arguments)
        {
            var callInfo = PrepareCall(excelFunc, arguments);
            if (callInfo.HasError)
                return callInfo;
            BaseParamsParser.ParseArguments(callInfo);
            return callInfo;
        }
        
        protected object ReturnCall(CallInfo call, Func<object> dataGetter)
        {
            return ReturnCall(call, null, dataGetter);
        }

        protected object ReturnCall(CallInfo call, ExcelInvokeParams request, Func<object> dataGetter)
        {
            // If dataGetter sets an error on the call, that error wins over its result. A null
            // result becomes an empty cell, and an exception is logged and becomes #VALUE!.
            object CallWrapper()
            {
                try
                {
                    var result = dataGetter();
                    return call.HasError ? call.Error ?? ExcelError.ExcelErrorValue : result ?? "";
                }
                catch (Exception e)
                {
                    return GenericError(call, e.GetExceptionMsgFull("Непредвиденная ошибка: "));
                }
            }

            // With AsyncServerCalls set, ExcelAsyncUtil.Run keys the work by function name and
            // argument values and returns #N/A while it is pending. Otherwise the wrapper runs
            // inline.
            var asyncResult = _settings.AsyncServerCalls
                ? ExcelAsyncUtil.Run(call.CallFunction, call.CallValues, CallWrapper)
                : CallWrapper();

            // The request's warnings and error are reported and may replace the result with
            // #VALUE!. The queued sheet operations run afterwards as a macro.
            if (request != null)
            {
                var res = ErrorReport(request, asyncResult);
                call.Operations.PerformOperationsAsMacro();
                return res;
            }

            // Without a request, only the CallInfo's message is logged. ErrorReport's return value
            // is discarded here, so the result is not replaced.
            ErrorReport(call);
            call.Operations.PerformOperationsAsMacro();
            return asyncResult;
        }

        /// <summary>
        /// Same flow as ReturnCall without a request, but dataGetter may be any delegate that
        /// CallInfo.MakeCallAsync invokes. Its result is cast to Task&lt;object&gt;, awaited on the
        /// thread pool and blocked on with Result.
        /// </summary>
        protected object ReturnCallAsync<T>(CallInfo callInfo,
            T dataGetter) where T : MulticastDelegate
        {
            object CallWrapper()
            {
                try
                {
                    var result = Task.Run(async () =>
                        await (Task<object>) callInfo.MakeCallAsync(dataGetter)).Result;
                    return callInfo.HasError
                        ? callInfo.Error ?? ExcelError.ExcelErrorValue
                        : result ?? "";
                }
                catch (Exception e)
                {
                    return GenericError(callInfo, e.GetExceptionMsgFull("Непредвиденная ошибка: "));
                }
            }

            var asyncResult = _settings.AsyncServerCalls
                ? ExcelAsyncUtil.Run(callInfo.CallFunction, callInfo.CallValues, CallWrapper)
                : CallWrapper();

            ErrorReport(callInfo);
            callInfo.Operations.PerformOperationsAsMacro();
            return asyncResult;
        }

        protected object ReturnCallAsync(CallInfo callInfo,
            Func<Task<object>> dataGetter)
        {
            return ReturnCallAsync<Func<Task<object>>>(callInfo, dataGetter);
        }

        protected ExcelError IntersectionError(CallInfo callInfo)
        {
            _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) + " " + BaseParamsParser.Intersection());
            return ExcelError.ExcelErrorValue;
        }

        /// <summary>
        /// The value is first resolved through TryReference, then one message is chosen: the
        /// argument is missing, it is an array (reported as an array of empty values), or it has a
        /// wrong format. In the last case the value itself is quoted, e.g. argument Date with value
        /// abc logs Date and "abc". Every case returns #VALUE!.
        /// </summary>
        protected ExcelError InvalidArgumentError(CallInfo callInfo, string argName, object value)
        {
            var val = TryReference(value);
            if (BaseParamsParser.IsMissing(val))
            {
                _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) +
                              " " + "Аргумент \"" + argName + "\" не указан");
                return ExcelError.ExcelErrorValue;

            }

            if (val.GetType().IsArray)
            {
                _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) +
                              " " + "Аргумент \"" + argName + "\" имеет неправильный формат: массив пустых значений");
                return ExcelError.ExcelErrorValue;
            }
            _logger.Error($"{BaseParamsParser.ErrorPrefix(callInfo)} Аргумент \"{argName}\" имеет неправильный формат: \"{val}\"");
            return ExcelError.ExcelErrorValue;
        }

        /// <summary>
        /// Logs the rejected values and then the acceptable ones, each list joined with ", ", e.g.
        /// {X, Y} becomes "X, Y".
        /// </summary>
        protected ExcelError InvalidArgumentError(CallInfo callInfo, string argName,
            System.Collections.Generic.IEnumerable<string> values,
            System.Collections.Generic.IEnumerable<string> acceptable)
        {
            _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + "Аргумент \"" + argName + "\" содержит массив с неверными значениями: " +
                          string.Join(", ", values) + ". Массив может содержать значения: " +
                          string.Join(", ", acceptable));
            return ExcelError.ExcelErrorValue;
        }

        protected object InvalidInstrumentIdError(CallInfo callInfo, string id, string argName)
        {
            _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + "Ошибка в аргументе "+argName+". " + BaseParamsParser.InvalidInstrumentId(id));
            return ExcelError.ExcelErrorValue;
        }

        /// <summary>
        /// Same message as InvalidInstrumentIdError but logged as a warning; the cell still gets
        /// #VALUE!.
        /// </summary>
        protected object InvalidInstrumentIdErrorAsWarning(CallInfo callInfo, string id, string argName)
        {
            _logger.Warn(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + "Ошибка в аргументе "+argName+". " + BaseParamsParser.InvalidInstrumentId(id));
            return ExcelError.ExcelErrorValue;
        }

        protected object InvalidInstrumentTypeErrorAsWarning(CallInfo callInfo, string id, string argName)
        {
            _logger.Warn(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + "Ошибка в аргументе "+argName+". " + BaseParamsParser.InvalidInstrumentType(id));
            return ExcelError.ExcelErrorValue;
        }

        protected ExcelError NotFoundInstrumentIdError(CallInfo callInfo, System.Collections.Generic.IEnumerable<string> ids, string argName)
        {
            _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + "Ошибка в аргументе "+argName+". " + BaseParamsParser.NotFoundInstrumentId(ids));
            return ExcelError.ExcelErrorValue;
        }

        protected ExcelError NotFoundCompanyIdError(CallInfo callInfo, System.Collections.Generic.IEnumerable<string> ids, string argName)
        {
            _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + "Ошибка в аргументе "+argName+". " + BaseParamsParser.NotFoundCompanyId(ids));
            return ExcelError.ExcelErrorValue;
        }

        /// <summary>
        /// Only logs and returns nothing, so the caller decides the cell value.
        /// </summary>
        protected void NotFoundInstrumentIdWarning(CallInfo callInfo, System.Collections.Generic.IEnumerable<string> ids, string argName)
        {
            _logger.Warn(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + "Ошибка в аргументе " + argName + ". " + BaseParamsParser.NotFoundInstrumentId(ids));
        }

        protected ExcelError NotFoundInstrumentIdErrorAsWarning(CallInfo callInfo, System.Collections.Generic.IEnumerable<string> ids, string argName)
        {
            _logger.Warn(BaseParamsParser.ErrorPrefix(callInfo) + " " + "Ошибка в аргументе " + argName + ". " +
                         BaseParamsParser.NotFoundInstrumentId(ids));
            return ExcelError.ExcelErrorValue;
        }

        /// <summary>
        /// Wraps errText through GenericMessage; ReturnCall and ReturnCallAsync use it for
        /// exceptions thrown by the fetch.
        /// </summary>
        protected ExcelError GenericError(CallInfo callInfo, string errText)
        {
            _logger.Error(BaseParamsParser.ErrorPrefix(callInfo) +
                          " " + BaseParamsParser.GenericMessage(errText));
            return ExcelError.ExcelErrorValue;
        }

        /// <summary>
        /// Without a CallInfo, the caller cell is looked up again so the prefix can be built from
        /// the method name and its A1 address.
        /// </summary>
        public void GenericWarning(MethodBase method, string warnText)
        {
            ExcelReference reference = _excel.GetCaller();
            _logger.Warn(method.Name + " (" + _excel.GetA1Address(reference) + "):\r\n " + warnText);
        }

        public void GenericWarning(CallInfo callInfo, string warnText)
        {
            _logger.Warn(BaseParamsParser.ErrorPrefix(callInfo) + ":\r\n " + warnText);
        }

        protected void GenericInfo(CallInfo callInfo, string errText)
        {
            _logger.Info(BaseParamsParser.ErrorPrefix(callInfo) + " " +
                         BaseParamsParser.GenericMessage(errText));
        }

        /// <summary>
        /// An ExcelReference is replaced by its current value. If reading it throws, the reference
        /// itself is returned, and other values pass through.
        /// </summary>
        private static object TryReference(object value)
        {
            if (value is ExcelReference reference)
            {
                try
                {
                    return reference.GetValue();
                }
                catch
                {
                }
            }
            return value;
        }

        /// <summary>
        /// Accepts either an array or a single value. A parsable array is returned as is, a single
        /// parsable value is repeated arrLen times (arrLen 3 and value 5 give {5, 5, 5}), and
        /// anything else gives null. A negative arrLen makes Enumerable.Range throw.
        /// </summary>
        protected static T[] ParseArrayOrCloneValue<T>(int arrLen, object val)
        {
            if (!val.TryParse(out T[] result))
            {
                if (!val.TryParse(out T typedVal))
                    return null;

                return Enumerable.Range(0, arrLen).Select(id => typedVal).ToArray();
            }

            return result;
        }
    }
}
