/*
 * Builds a CallInfo from a method's reflected parameters and the values an Excel call passed in,
 * then parses those values and invokes the method, either directly or through an awaited Task
 * whose result is wrapped in a CallResult. PrepareCall creates the CallInfo and fills Arguments
 * through SetArguments, which turns each parameter's attributes into a cached Argument template
 * and clones it for every call. Before invoking, both call paths overwrite each argument's
 * AcceptableType with the delegate's parameter types and run ParseArguments; ParsedValues reach
 * Method.Invoke only when Parsed is set. Failures go to the CallInfo through SetError and the
 * logger, and are swallowed only when the caller's method returns a type named TableResult or
 * ITableResult.
 */
using ExcelDna.Integration;
using RennoTra.SystemEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.InteropServices;
using static Microsoft.CSharp.RuntimeBinder.Binder;
using Microsoft.CSharp.RuntimeBinder;
using System.Linq.Expressions;
using static Common.BaseParamsParser;

namespace Common
{
    /// <summary>
    /// Вспомогательный классик-расширялка для облегчения вызова различных заворотов на кишках
    /// </summary>
    public static class CallInfoExt
    {
        /// <summary>
        /// Вспомогательный метод для формирования нового <see cref="CallInfo"/> - собирает всякую стату об аргументах вызова (типо #Excel-функции)
        /// </summary>
        /// <param name="excelFunc">данные о вызываемом методе, #Excel-функции</param>
        /// <param name="logger">логгер</param>
        /// <param name="arguments">переданные при вызове # Excel-функции аргументы</param>
        /// <returns>с аннотациями <see cref="CallInfoExt.SetArguments(CallInfo, object[], ParameterInfo[])"/></returns>
        public static CallInfo PrepareCall(this MethodBase excelFunc, RennoTra.Log.IAddInLogger logger, params object[] arguments)
        {
            var excelCallInfo = new CallInfo(logger)
            {
                CallFunction = excelFunc.Name
            };
            var parameters = excelFunc.GetParameters();
            // Fewer values than parameters is an init error, but an empty argument list is not: 3
            // parameters with 2 values fails, 3 parameters with 0 values passes.
            if (parameters.Length > arguments.Length && arguments.Length > 0)
            {
                excelCallInfo.SetError($"Количество значений аргументов функции {excelFunc.Name}, переданных в обработку ({arguments.Length}), не соответствует их действительному количеству ({parameters.Length})");
            }
            else
            {
                // HasInitError starts as true in the CallInfo constructor, so it is cleared only
                // when the counts are accepted.
                excelCallInfo.HasInitError = false;
            }

            // Arguments are filled even after an init error, so the passed values can still be
            // read or logged.
            excelCallInfo.SetArguments(arguments, parameters);
            return excelCallInfo;
        }

        #region async stuff
        /// <summary>
        /// Асинхронно вызывает метод, возвращающий задачу, и возвращает ее результат
        /// </summary>
        /// <typeparam name="T">метод, переданный на вход</typeparam>
        /// <param name="callInfo"><see cref="CallInfo"/> - всякую стату об аргументах вызова</param>
        /// <param name="func"> метод, переданный на вход</param>
        /// <returns></returns>
        public static async Task<object> MakeCallAsync<T>(this CallInfo callInfo, T func) where T : MulticastDelegate
        {
            var returnType = func.Method.ReturnType;
            // Only a generic Task such as Task<int> passes; a plain Task or any other return type
            // throws before invoking.
            if (!typeof(Task).IsAssignableFrom(returnType) || !returnType.IsGenericType) throw new InvalidOperationException();

            // Extra parsed values beyond the method's parameter count are dropped, e.g. 4 values
            // for a 3-parameter method pass only the first 3.
            dynamic asyncCall = func.Method.Invoke(func.Target, callInfo.ParsedValues.Take(func.Method.GetParameters().Length).ToArray());
            await asyncCall;
            // The dynamic await completes the task first, so GetResult returns the finished value
            // without blocking.
            return asyncCall.GetAwaiter().GetResult();
        }

        /// <summary> Результат выполнения COM-метода</summary>
        public static object ReturnComCall<T>(this CallInfo callInfo, out IErrorMessage outCallInfo, T func) where T : MulticastDelegate
        {
            outCallInfo = callInfo;

            // On an init error nothing is parsed or invoked; the caller reads the error through
            // outCallInfo.
            if (callInfo.HasInitError) return null;

            // Parameter types are paired with the Arguments entries in the dictionary's
            // enumeration order, and the pairing stops at the shorter of the two sequences.
            func.Method.GetParameters().Zip(callInfo.Arguments, (param, arg) => new { Parameter = param.ParameterType, Arg = arg.Value })
                .ToList()
                .ForEach(pair => pair.Arg.AcceptableType = pair.Parameter);
            
            object InvokeFunc()
            {
                // Unparsed calls are not invoked; LogError writes ErrorMsg to the log and yields
                // null.
                if (callInfo.Parsed) return func.Method.Invoke(func.Target, callInfo.ParsedValues.Take(func.Method.GetParameters().Length).ToArray());

                return callInfo.LogError();
            };


            // Parsing must follow the type assignment above, because it reads each argument's
            // AcceptableType.
            callInfo.ParseArguments();

            #region error handling
            // With CatchErrors off, any exception from the invoked method reaches the caller
            // unchanged.
            if (callInfo.CatchErrors == false)
            {
                return InvokeFunc();
            }

            try
            {
                return InvokeFunc();
            }
            catch (Exception ex)
            {
                callInfo.SetError($"При выполнении COM-метода {callInfo.CallFunction} произошла ошибка: {ex.FullMessage()}");
                callInfo.Logger.Error(callInfo.ErrorMsg);

                // The method is found by CallFunction name on CallerObject's type, so CallerObject
                // must be set for this path.
                var methodInfo = callInfo.CallerObject.GetType().GetMethod(callInfo.CallFunction);

                // Table-returning methods get null back with the error kept on the CallInfo; for
                // every other return type the exception is rethrown.
                if (!(methodInfo.ReturnType.Name == "TableResult" || methodInfo.ReturnType.Name == "ITableResult"))
                {
                    throw;
                }
            }
            #endregion
            return null;
        }

        /// <summary>
        /// Выполнить вызов и вернуть результат в обертке
        /// </summary>
        /// <typeparam name="TFunc"></typeparam>
        /// <param name="callInfo"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static CallResult ReturnCallAsync<TFunc>(this CallInfo callInfo, TFunc func) where TFunc : MulticastDelegate
        {
            // The innermost generic argument of the return type is what CallResult carries as
            // TableType.
            var innerGeneric = func.Method.ReturnType.GetInnerGenericType();

            // A false result covers both an init error and a parse that left an error on the
            // CallInfo.
            if (!ParseCallInfo<TFunc>(callInfo, func))
            {
                callInfo.HandleException(new Exception(callInfo.ErrorMsg));
                return new CallResult(callInfo, innerGeneric);
            }

            // Task.Run with .Result blocks the calling thread until the async call ends; an
            // exception inside surfaces wrapped in an AggregateException.
            object SyncCall() => callInfo.Parsed ? Task.Run(async () => await callInfo.MakeCallAsync(func)).Result : callInfo.LogError();

            if (!callInfo.CatchErrors) 
            {
                return new CallResult(callInfo, SyncCall(), innerGeneric);
            }

            try
            {
                return new CallResult(callInfo, SyncCall(), innerGeneric);
            }
            catch (Exception ex)
            {
                // HandleException either rethrows or leaves the error on the CallInfo, in which
                // case the result below carries it as an Exception.
                callInfo.HandleException(ex);
            }
            return new CallResult(callInfo, innerGeneric);
        }

        #endregion

        #region arguments

        /// <summary>
        /// Проставить аргументы вызова в <see cref="CallInfo"/> по параметрам вызываемого метода
        /// </summary>
        /// <param name="callInfo"><see cref="CallInfo"/></param>
        /// <param name="arguments"> алрументы вызова </param>
        /// <param name="parameters">параметры COM-метода</param>
        public static void SetArguments(this CallInfo callInfo, object[] arguments, ParameterInfo[] parameters)
        {
            // Extra values get null parameters, which GetArgument turns into optional arguments
            // with generated names.
            if (parameters.Length < arguments.Length) Array.Resize(ref parameters, arguments.Length);
            
            // Keys ignore case, so later lookups by name ignore case too; two parameter names
            // differing only in case would make ToDictionary throw.
            callInfo.Arguments = arguments.Zip(parameters, (arg, param) => GetArgument(param, arg)).ToDictionary(key => key.Name, StringComparer.OrdinalIgnoreCase) as Dictionary<string, CallInfo.Argument>;
        }

        /// <summary>
        /// Собрать описание аргумента по параметру и его атрибутам
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callValue"></param>
        /// <returns></returns>
        private static CallInfo.Argument GetArgument(ParameterInfo param, object callValue)
        {
            if (param == null)
            {
                return new CallInfo.Argument
                {
                    Name = Guid.NewGuid().ToString(),
                    IsOptional = true,
                    CallValue = callValue,
                    AcceptableType = callValue?.GetType() ?? typeof(object)
                };
            }
            
            // Cached templates are cloned so each call gets its own CallValue; the
            // AcceptableValues array is shared with the template.
            if (_argumentsCache.TryGetValue(param, out var argument))
            {
                return argument.Clone(callValue);
            }
            
            var DefaultValue = param.GetCustomAttributes(typeof(DefaultValueAttribute), true).OfType<DefaultValueAttribute>().FirstOrDefault();
            var AcceptableValues = param.GetCustomAttributes(typeof(AcceptableValuesAttribute), true).OfType<AcceptableValuesAttribute>().FirstOrDefault();
            var AcceptableFields = param.GetCustomAttributes(typeof(AcceptableModelAttribute), true).OfType<AcceptableModelAttribute>().FirstOrDefault();
            var Optional = param.GetCustomAttributes(typeof(OptionalAttribute), true).OfType<OptionalAttribute>().FirstOrDefault();
            var DefaultParameterValue = param.GetCustomAttributes(typeof(DefaultParameterValueAttribute), true).OfType<DefaultParameterValueAttribute>().FirstOrDefault();
            var ExcelArgument = param.GetCustomAttributes(typeof(ExcelArgumentAttribute), true).OfType<ExcelArgumentAttribute>().FirstOrDefault();
            var EfirArgument = param.GetCustomAttributes(typeof(RennoTraArgumentAttribute), true).OfType<RennoTraArgumentAttribute>().FirstOrDefault();

            // Acceptable values come first from RennoTraArgumentAttribute, then
            // AcceptableValuesAttribute, then AcceptableModelAttribute's fields.
            object[] acceptable = EfirArgument?.Acceptable ?? AcceptableValues?.AcceptableValues ?? AcceptableFields?.Fields;
            // The RennoTra default counts only when IsDefaultSet is true, so an explicit null
            // default there still falls through to the other attributes.
            object @default = (EfirArgument?.IsDefaultSet == true ? EfirArgument.Default : null) ?? DefaultValue?.Value ?? DefaultParameterValue?.Value;
            // Type falls back from the attribute's Type to the default's type, the first
            // acceptable value's type and finally the declared parameter type; call paths later
            // overwrite it with the delegate's parameter types.
            Type type = EfirArgument?.Type ?? @default?.GetType() ?? acceptable?.FirstOrDefault()?.GetType() ?? param.ParameterType;

            argument = new CallInfo.Argument
            {
                Name = param.Name,
                HelpName = EfirArgument?.Name ?? ExcelArgument?.Name ?? param.Name,
                IsOptional = DefaultValue != null || DefaultParameterValue != null || Optional != null || EfirArgument?.IsDefaultSet == true,
                KeepEmptyStrings = param.GetCustomAttributes(typeof(KeepEmptyStringsAttribute), true).OfType<KeepEmptyStringsAttribute>().FirstOrDefault() != null,
                DefaultValue = @default,
                AcceptableValues = acceptable,
                AcceptableType =  type,
            };

            // If two threads build the same template, TryAdd keeps the first and the second thread
            // still returns a clone of its own copy.
            _argumentsCache.TryAdd(param, argument);
            return argument.Clone(callValue);
        }

        /// <summary>
        /// Кеш описаний аргументов по параметрам вызываемых функций
        /// </summary>
        private readonly static ConcurrentDictionary<ParameterInfo, CallInfo.Argument> _argumentsCache = new ConcurrentDictionary<ParameterInfo, CallInfo.Argument>();

        #endregion

        #region helpers
        /// <summary>
        /// Проставить типы аргументов и распарсить их
        /// </summary>
        /// <param name="callInfo">всякая стата об аргументах вызова</param>
        /// <param name="func">метод, аргменты которого будем парсить </param>
        private static bool ParseCallInfo<T>(this CallInfo callInfo, T func) where T : MulticastDelegate
        {
            // An init error stops the call before any types are set or values parsed.
            if (callInfo.HasInitError) return false;

            // Строим список, мапим типы значений для каждого параметра вызова
            func.Method.GetParameters().Zip(callInfo.Arguments, (param, arg) => new { Parameter = param.ParameterType, Arg = arg.Value })
                .ToList()
                .ForEach(pair => pair.Arg.AcceptableType = pair.Parameter);

            //Добиваем парсинг
            callInfo.ParseArguments();

            return !callInfo.HasError;
        }

        /// <summary>
        /// Обработка исключений
        /// </summary>
        /// <param name="callInfo"></param>
        /// <param name="ex"></param>
        private static void HandleException(this CallInfo callInfo, Exception ex)
        {
            var message = $"При выполнении COM-метода {callInfo.CallFunction} произошла ошибка";
            callInfo.SetError($"{message}: {ex.FullMessage()}");
            callInfo.Logger.ErrorException(message, ex);

            // Without a CallerObject there is no method to inspect, so the error is kept and not
            // rethrown.
            if (callInfo.CallerObject == null) return;

            var methodInfo = callInfo.CallerObject.GetType().GetMethod(callInfo.CallFunction);
            // Same rule as the COM path: only methods returning TableResult or ITableResult keep
            // the error instead of throwing.
            if (!(methodInfo.ReturnType.Name == "TableResult" || methodInfo.ReturnType.Name == "ITableResult"))
            {
                throw ex;
            }
        }

        /// <summary>
        /// Найти самый вложенный generic-аргумент типа
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static Type GetInnerGenericType(this Type t)
        {
            var inner = t;
            Type result;
            do
            {
                result = inner;
                // Each loop takes the first generic argument: Task<List<string>> steps to
                // List<string>, then string, which has none, so string is returned; a non-generic
                // type returns itself.
                inner = inner.GetGenericArguments().FirstOrDefault();
            } while (inner != null);

            return result;
        }

        /// <summary>
        /// Триггернуть сообщение об ошибке в error log
        /// </summary>
        /// <param name="callInfo"></param>
        /// <returns></returns>
        private static object LogError(this CallInfo callInfo)
        {
            // Returning null lets call sites use this as the result of a call that was not run.
            callInfo.Logger.Error(callInfo.ErrorMsg);
            return null;
        }
        #endregion helpers
    }
}
