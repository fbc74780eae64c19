using RennoTra.Log;
using System.Reflection;
using System;
using RennoTra.SystemEx;
using Common;
using RennoTra.Providers;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <summary>
    /// Common base for COM API classes: supplies the logger, the fields provider and a telemetry
    /// holder through IComHelper.
    /// </summary>
    public abstract class BaseComApi : IComHelper
    {
        /// <summary>
        /// Lazy, so the container is asked only on first construction and all instances share one
        /// logger and one provider.
        /// </summary>
        static readonly Lazy<IAddInLogger> _logger = new Lazy<IAddInLogger>(() => Container.Resolve<IAddInLogger>());

        static readonly Lazy<IUniversalFieldsProvider> _fieldsPrivider =
            new Lazy<IUniversalFieldsProvider>(() => Container.Resolve<IUniversalFieldsProvider>());

        #region -- IComHelper --

        /// <summary>
        /// Defaults to true; AsyncComCaller sets it to false when a callback will receive the
        /// errors.
        /// </summary>
        public bool CatchErrors { get; set; } = true;

        public ITemplatesTelemetry TemplatesTelemetry { get; } = new TemplatesTelemetry();

        public IAddInLogger Logger { get; } = _logger.Value;

        public IBaseFieldsProvider FieldsProvider { get; } = _fieldsPrivider.Value;

        #endregion

        protected BaseComApi() { }
    }

    /// <summary>
    /// Метод расширения вызова методов COM
    /// </summary>
    internal static class BaseComApiExt
    {
        /// <summary>
        /// Создание объекта вызова метода COM
        /// </summary>
        /// <param name="classMethod">Вызываемый метод в классе COM</param>
        /// <param name="errorsCatcher">Ссылка на класс интерфейса, определяющего вызывающий класс COM</param>
        /// <param name="arguments">Список аргументов</param>
        /// <returns>Ссылка на CallInfo</returns>
        public static CallInfo PrepareComCall(this MethodBase classMethod, IComHelper errorsCatcher, params object[] arguments)
        {
            var callInfo = new CallInfo(errorsCatcher.Logger)
            {
                CallFunction = classMethod.Name,
                HasInitError = false,
                CatchErrors = errorsCatcher.CatchErrors,
                CallerObject = errorsCatcher,
                FieldsProvider = errorsCatcher.FieldsProvider
            };
            ParameterInfo[] methodPars = classMethod.GetParameters();
            // Having fewer values than parameters records an error instead of throwing; extra
            // values are not checked here.
            if (methodPars.Length > arguments.Length)
            {
                callInfo.SetError(
                    $"Количество значений аргументов функции {classMethod.Name}, переданных в обработку ({arguments.Length}), не соответствует их действительному количеству ({methodPars.Length})");
            }
            callInfo.SetArguments(arguments, methodPars);
            // Telemetry is recorded only for callers derived from BaseComApi; other IComHelper
            // implementations are skipped.
            AddComTelemetry(errorsCatcher as BaseComApi, classMethod);
            return callInfo;
        }

        /// <summary>
        /// Метод разбора аргументов и логики вызова COM методов
        /// </summary>
        /// <typeparam name="TFunc">Тип вызывающей функции</typeparam>
        /// <param name="classMethod">Ссылка на метод класса IBondComApi
        /// с именем, совпадающим с именем вызывающего метода и набором аргументов этого метода</param>
        /// <param name="errorsCatcher">Ссылка на BondCom класс (необходим для вызова Logger, CatchErrors)</param>
        /// <param name="func">Основной метод логики работы в контроллере</param>
        /// <param name="arguments">Список аргументов вызова</param>
        /// <returns>CallResult с результатами работы метода IBondComApi</returns>
        public static CallResult MakeComCallAsync<TFunc>(this MethodBase classMethod, IComHelper errorsCatcher, TFunc func, params object[] arguments) where TFunc : MulticastDelegate
        {
            var callInfo = classMethod.PrepareComCall(errorsCatcher, arguments);
            return callInfo.ReturnCallAsync(func);
        }

        private static void AddComTelemetry(BaseComApi baseComApi, MethodBase classMethod)
        {
            if (baseComApi != null && classMethod != null)
            {
                Telemetry.AddCOMRecord(classMethod, baseComApi.TemplatesTelemetry);
            }
        }
    }
}
