/*
 * Runs one reflected method in the background on behalf of a COM caller, such as VBA, that cannot
 * await a task itself. SetParameter stores converted values by parameter name. Execute checks that
 * every required parameter is set, fills an unset optional "cancellation" parameter with its own
 * token source, and registers a thread-pool task with TasksConsole, returning that task's command
 * id. CallerTask builds the arguments, invokes the method and, when a callback was given and no
 * cancellation was requested, queues a call to the callback's OnComplete(result, errorText).
 * Cancel finds the registered task by that id and signals its token source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common;
using RennoTra.Log;
using RennoTra.Models.UI;
using RennoTra.UI;
using ExcelDna.Integration;
using Microsoft.CSharp.RuntimeBinder;

namespace RennoTra
{
    /// <summary>
    /// Объект для асинхронного выполнения COM-методов
    /// </summary>
    [Description("Объект для асинхронного выполнения COM-методов")]
    [Guid("BBDE7ACE-26DD-4900-89B5-38569CBAC916")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class AsyncComCaller : IAsyncComCaller
    {
        /// <summary>
        /// Values keyed by parameter name. CallerTask turns this dictionary's enumeration straight
        /// into the argument array, so that order must match the method's parameter order.
        /// </summary>
        private readonly Dictionary<string, ParamValue> _parameters;
        private readonly MethodInfo _method;
        private readonly IAddInLogger _logger;

        internal AsyncComCaller(MethodInfo method, IAddInLogger logger)
        {
            _logger = logger;
            // The check runs before GetParameters, so a null method fails here with a clear
            // argument name.
            _method = method ?? throw new ArgumentNullException(nameof(method));
            _parameters = method.GetParameters().ToDictionaryInvariant(p => p.Name, p => new ParamValue { Info = p });
        }

        [Description("Запускает асинхронное выполнение COM-метода")]
        public string Execute(
            [Description("Объекта типа IComCallerCallback, получающий уведомление об окончании асинхронного вызова")] object callback = null)
        {
            // A parameter is missing only if it is neither optional nor ever assigned.
            // SetParameter ignores null, so passing null never counts as setting a required
            // parameter.
            var missing = _parameters
                .Where(p => !p.Value.Info.IsOptional && !p.Value.IsSet)
                .Select(p => p.Key);
            if (missing.Any())
            {
                LogAndThrow(new InvalidOperationException("Не указаны следующие обязательные аргументы: " + missing.Join(", ")));
            }

            var cancellation = new CancellationTokenSource();
            // The method receives the CancellationTokenSource object itself, not a token. This
            // only happens for an optional parameter named exactly "cancellation" that the caller
            // left unset.
            if (_parameters.TryGetValue("cancellation", out var cancellationParam)
                && cancellationParam.Info.IsOptional
                && !cancellationParam.IsSet)
            {
                cancellationParam.Value = cancellation;
            }

            // Passing the token to Task.Run means a cancel before the task starts keeps CallerTask
            // from running at all. The returned CommandId text is what Cancel parses back with
            // Guid.TryParse.
            return TasksConsole.RegisterTask(
                    Task.Run(() => CallerTask(cancellation, callback), cancellation.Token),
                    TaskType.Com,
                    _method.DeclaringType.Name + "." + _method.Name,
                    cancellation,
                    null)
                .CommandId.ToString();
        }

        [Description("Устанавливает значение аргумента COM-метода")]
        public void SetParameter(
            [Description("Наименование аргумента")] string name,
            [Description("Значение аргумента")] object value)
        {
            // LogAndThrow always throws, so execution never reaches the null check with an unknown
            // name.
            if (!_parameters.TryGetValue(name, out var param))
            {
                LogAndThrow(new ArgumentException("У метода " + _method.Name + " отсутствует аргумент " + name, nameof(name)));
            }
            // A null value leaves the parameter as it was. CallerTask then uses its declared
            // default if it has one.
            if (value == null)
            {
                return;
            }
            param.Value = GetParameterValue(value, param.Info.ParameterType);
        }

        [Description("Помечает выполняемый COM-метод, как ожидающий отмены")]
        public bool Cancel([Description("Идентификатор задачи, возвращенный методом Execute")] string id)
        {
            // An id that is not a GUID, or that no registered task has, yields false instead of
            // throwing.
            if (!Guid.TryParse(id, out var guid))
            {
                return false;
            }
            var taskRecord = TasksConsole.TaskRecords.FirstOrDefault(tr => tr.CommandId == guid);
            if (taskRecord == null)
            {
                return false;
            }
            // This only signals. The running method sees it only if it received the source through
            // its "cancellation" parameter, but CallerTask will skip the callback afterwards.
            taskRecord.Cancellation.Cancel();
            return true;
        }

        /// <summary>
        /// Object-typed parameters take any value as is, string parameters take strings directly,
        /// and everything else goes through BaseParamsParser. The object return type lets the
        /// failure branch return LogAndThrow's result.
        /// </summary>
        private object GetParameterValue(object value, Type type)
        {
            if (value != null && type == typeof(object))
            {
                return value;
            }
            if (value is string str && type == typeof(string))
            {
                return str;
            }
            if (!BaseParamsParser.TryParse(type, value, out var result, false))
            {
                return LogAndThrow(new ArgumentException(
                    string.Format("Не удалось привести значение {0} типа {1} к типу {2}", value, value.GetType().Name, type.Name),
                    nameof(value)));
            }
            return result;
        }

        private void CallerTask(CancellationTokenSource cancellation, object callback)
        {
            var queueParams = new QueueParams { Callback = callback };
            try
            {
                // A new instance of the declaring type is created for every run, so it needs a
                // public parameterless constructor. A failure here is reported like any other
                // error.
                var instance = Activator.CreateInstance(_method.DeclaringType);
                if (instance is IComHelper comHelper)
                {
                    // CatchErrors is true only when no callback exists. PrepareComCall copies it
                    // into each CallInfo the instance creates.
                    comHelper.CatchErrors = callback == null;
                }
                // A stored non-null value wins. Otherwise the declared default is used if present.
                // Example: an unset [DefaultParameterValue(true)] bool receives true, while an
                // unset required-less parameter with no default receives null.
                var args = _parameters
                    .Select(kv => kv.Value.Value != null || !kv.Value.Info.HasDefaultValue
                        ? kv.Value.Value
                        : kv.Value.Info.DefaultValue)
                    .ToArray();
                queueParams.Result = _method.Invoke(instance, args);
            }
            catch (Exception e)
            {
                // On failure Result stays null and the callback gets the error text instead.
                queueParams.Error = e.FullMessage();
                _logger.Error("При выполнении метода " + _method.DeclaringType.Name + "." + _method.Name + " произошла ошибка: " + queueParams.Error);
            }

            // A cancellation request suppresses the callback, even if the method had already
            // finished.
            if (callback != null && !cancellation.IsCancellationRequested)
            {
                // ExcelDna runs the queued delegate on Excel's main thread in macro context, where
                // the callback's COM object is called.
                ExcelAsyncUtil.QueueAsMacro(param =>
                {
                    var callParams = param as QueueParams;
                    object className = TypeDescriptor.GetClassName((dynamic)callParams.Callback);
                    string titleErrMsg = string.Format("При выполнении метода {0}.OnComplete объекта обратного вызова произошла ошибка:", className);

                    void LogCallbackError(string errMsg)
                    {
                        _logger.Error(titleErrMsg);
                        _logger.Error(errMsg);
                        _logger.Error("Проверьте корректность реализации метода Public Sub OnComplete(ByVal result As Variant, ByVal errorText As String) или реализуйте интерфейс RennoTra_Common.IComCallerCallback");
                    }

                    // The late-bound call maps each failure to a hint: no member gives
                    // RuntimeBinderException, wrong argument count gives
                    // TargetParameterCountException, bad argument types give ArgumentException.
                    try
                    {
                        ((dynamic)callParams.Callback).OnComplete(callParams.Result, callParams.Error);
                    }
                    catch (RuntimeBinderException)
                    {
                        LogCallbackError(string.Format("VBA-класс {0} не реализует метод OnComplete", className));
                    }
                    catch (COMException ex)
                    {
                        string message = ex.FullMessage();
                        // A COM error containing DISP_E_NOTACOLLECTION is reported as an
                        // OnComplete declared without arguments.
                        LogCallbackError(message.Contains("DISP_E_NOTACOLLECTION") ? "Метод OnComplete не имеет аргументов" : message);
                    }
                    catch (TargetParameterCountException)
                    {
                        LogCallbackError("Метод OnComplete должен иметь ДВА аргумента");
                    }
                    catch (ArgumentException ex)
                    {
                        LogCallbackError("Аргументы метода OnComplete реализованы некорректно: " + ex.FullMessage());
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(titleErrMsg + " " + ex.FullMessage());
                    }
                }, queueParams);
            }
        }

        /// <summary>
        /// Logs only the message, then throws the same exception. The object return type exists so
        /// the call can sit in a return expression.
        /// </summary>
        private object LogAndThrow(Exception ex)
        {
            _logger.Error(ex.Message);
            throw ex;
        }

        /// <summary>
        /// IsSet becomes true on any assignment and is never reset, so a value once given stays
        /// counted as set for later Execute calls.
        /// </summary>
        private class ParamValue
        {
            private object _value;

            public ParameterInfo Info { get; set; }

            public bool IsSet { get; private set; }

            public object Value
            {
                get => _value;
                set
                {
                    _value = value;
                    IsSet = true;
                }
            }
        }

        /// <summary>
        /// Carries the callback, method result and error text from the worker thread into the
        /// queued macro.
        /// </summary>
        private class QueueParams
        {
            public object Callback { get; set; }

            public object Result { get; set; }

            public string Error { get; set; }
        }
    }
}
