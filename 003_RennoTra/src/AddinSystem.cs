/*
 * Exposes add-in system commands to COM callers. It builds ribbon, DataHubAdapter and asynchronous
 * COM-call command objects by finding types and methods through reflection. It tests forms without
 * showing them by building their settings object from name/value pairs, and it clears, inspects
 * and reports the state of caches. It also reports which data-hub methods each menu component
 * lacks subscriptions for, lists subscription-bound components, and records template telemetry.
 * Lookup failures either throw, after logging when LogAndThrow is used, or come back as an error
 * message inside a TableResult.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Commands;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Helpers;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.Providers;
using RennoTra.Ribbon;
using Newtonsoft.Json;
using Serilog;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Common;

namespace RennoTra
{
    /// <summary>
    /// COM-класс аддина с системными методами
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("AF0011DF-F312-43EE-9479-6ECFCD6B2F4B")]
    [Description("COM-класс для выполнения системных команд EfirAddin")]
    public class AddinSystem : BaseComApi, IAddinSystem
    {
        /// <summary>
        /// Static fields are resolved once, when the type is first used, so the container must
        /// already be able to resolve these interfaces.
        /// </summary>
        private static readonly IAddInLogger _logger = Container.Resolve<IAddInLogger>();
        private static readonly IEfirAddin _addin = Container.Resolve<IEfirAddin>();
        /// <summary>
        /// GetCacheState returns this value when every cache is Ok, so that it can be told apart
        /// from the plain Ok code, which means only some caches are loaded.
        /// </summary>
        private const int ALL_CACHES_LOADED = 3; 

        /// <summary>
        /// Создает команду меню риббона
        /// </summary>
        /// <remarks>Пример: name = Autowire_BondCouponTotal</remarks> 
        [Description("Создает команду меню риббона")]
        public IEfirRibbonCommand CreateRibbonCommand([Description("Имя команды")]string name)
        {
            // The menu entry names a handler type by its short name. For example, a command whose
            // Handler is "BondCouponTotal" leads to the executing assembly's type with that name.
            var handler = EfirCommandMenu.FindMenu(name)?.Handler;
            
            if (handler == null)
                LogAndThrow($"Команда {name} не найдена");

            // Matches only on the short type name via EqualsInvariant, and the first match in the
            // executing assembly wins.
            var objType = Assembly.GetExecutingAssembly().GetTypes().FirstOrDefault(t => t.Name.EqualsInvariant(handler));
            
            if (objType == null)
                LogAndThrow($"Обработчик {handler} для команды {name} не найден");

            // The instance comes from the container, so the handler type must be registered there
            // and must implement IEfirCommand to be wrapped.
            if (Container.Resolve(objType) is IEfirCommand obj)
                return new EfirRibbonCommand(obj);
            else
                LogAndThrow($"Команда {objType.FullName} не зарегистрирована в контейнере");

            // This return is not reached at run time, because LogAndThrow always throws. It only
            // gives every code path a return value.
            return null;
        }

        /// <summary>
        /// Создает команду для вызова DataHubAdapter
        /// </summary>
        /// <remarks>
        /// Пример:
        /// apiName = "IndexCommonDataApi", methodName = "GetCommonDataAsync"
        /// </remarks> 
        [Obsolete("Сыро, мало запросов поддерживается")]
        public IEfirDataHubCommand CreateDHCommand([Description("Имя класса сборки DataHubAdapter")] string apiName, 
                                                        [Description("Имя метода")] string methodName)
        {
            // Only classes directly in the DataHubAdapter.GenericAdapters namespace are found, so
            // apiName must be the short class name.
            var apiType = typeof(BaseAdapter).Assembly.GetTypes().FirstOrDefault(v => v.FullName == $"DataHubAdapter.GenericAdapters.{apiName}");
            
            if (apiType == null)
                throw new ArgumentException($"Класс {apiName} не найден");

            // The first method with this name is taken, so among overloads the choice follows
            // reflection order.
            var method = apiType.GetMethods().FirstOrDefault(v => v.Name == methodName);
            
            if (method == null)
                throw new ArgumentException($"Метод {methodName} у класса {apiName} не найден");

            // Each generic parameter contributes its first type constraint. Parameters without
            // one, and non-generic methods, contribute nothing, so only methods with exactly two
            // constrained generic parameters get past the check below.
            var types = method.GetGenericArguments().Select(v => v.GetGenericParameterConstraints().FirstOrDefault()).NoNulls().ToArray();
            if (types.Length != 2)
                throw new Exception($"Вызов метода {apiName}.{methodName} не поддерживается");

            var methodG = method.MakeGenericMethod(types);
            // The first constraint type is instantiated with its parameterless constructor and
            // handed to the command together with the closed generic method.
            var obj = Activator.CreateInstance(types.First());

            return new EfirDataHubCommand(EfirAddin.Session.CreateApi(apiType), methodG, obj);
        }

        /// <inheritdoc cref="AsyncComCaller"/>
        [Description("Создает объект типа AsyncComCaller для асинхронного выполнения COM-методов RennoTra")]
        public IAsyncComCaller CreateAsyncComCaller(
            [Description("Наименование COM-класса RennoTra или ProgId")] string apiName,
            [Description("Наименование метода COM-класса")] string methodName = null)
        {
            // "AddinSystem.ClearCache" yields class "AddinSystem" and method "ClearCache", and the
            // methodName argument is then ignored. Without a dot, the whole string is the class
            // name and methodName is used.
            var apiNameSplit = apiName.Split(".");
            var className = apiNameSplit.Length > 1 ? apiNameSplit[0] : apiName;
            methodName = apiNameSplit.Length > 1 ? apiNameSplit[1] : methodName;

            // Only types directly in the RennoTra namespace are found, so className must be the
            // short class name, not a nested namespace path.
            var apiType = Assembly.GetExecutingAssembly().GetTypes().FirstOrDefault(v => v.FullName == $"{nameof(RennoTra)}.{className}");

            if (apiType == null)
                throw new ArgumentException($"Класс {className} не найден");

            // The first public method with the name is taken, so for overloaded methods only one
            // is ever reachable.
            var method = apiType.GetMethods().FirstOrDefault(v => v.Name == methodName);

            if (method == null)
                throw new ArgumentException($"Метод {methodName} у класса {className} не найден");

            return new AsyncComCaller(method, _logger);
        }

        /// <inheritdoc cref="IFormTestRunnable{TSettings}.TestForm"/>
        [Description("Тестирует форму, не показывая ее")]
        public bool TestForm(string formName, IFormSettings settings)
        {
            // Searches only the exported types of the assembly that declares IForm, matching the
            // short name.
            var formType = typeof(IForm).Assembly.ExportedTypes.FirstOrDefault(v => v.Name.EqualsInvariant(formName));

            if (formType == null)
            {
                _logger.Error($"Тип {formName} не найден");
                return false;
            }

            if (!(Container.Resolve(formType) is IForm form))
            {
                _logger.Error($"Тип {formName} найден, но не соответствует форме");
                return false;
            }

            // The cast requires the COM caller to pass a FormSettings instance. Any other
            // IFormSettings implementation makes the cast throw.
            var commandSettings = CreateCommandSettings(formType, (FormSettings)settings);
            // Set before either test path runs, so the form knows it is driven without being
            // shown.
            form.TestMode = true;

            if (!form.IsModal)
                return TestNonModalForm(form, commandSettings);

            return TestModalForm(form, commandSettings);
        }

        /// <summary>
        /// Finds the form's settings type as the first generic argument of its IModalForm or
        /// INonModalForm interface. It creates an instance of that type and copies each name/value
        /// pair onto it. A pair that cannot be set only logs a warning. Any other failure returns
        /// null, which is then passed on to the form test.
        /// </summary>
        private object CreateCommandSettings(Type ifc, FormSettings settings)
        {
            try
            {
                // StartsWith is needed because a generic interface's reflected Name carries an
                // arity suffix, e.g. "IModalForm`1", while nameof yields just "IModalForm".
                var settingsType = 
                    ifc.GetTypeInfo()
                       .ImplementedInterfaces
                       .First(v => v.Name.StartsWith(nameof(IModalForm<object>)) || v.Name.StartsWith(nameof(INonModalForm)))
                       .GenericTypeArguments.First();

                var settingsObj = Activator.CreateInstance(settingsType);
                var props = settingsType.GetPropertiesDict();

                settings.Settings.ForEach(v => {
                    try
                    {
                        EfirRibbonCommand.SetParameter(settingsObj, props, v.Key, v.Value); 
                    }
                    catch(Exception e)
                    {
                        _logger.Warn(e.Message);
                    }
                });

                return settingsObj;
            }
            catch (Exception ex)
            {
                _logger.Error($"Не удалось создать объект настроек из-за ошибки: {ex.FullMessage()}");
                return null;
            }
        }

        /// <summary>
        /// A modal form counts as loaded when GetSettings, called with the settings and true,
        /// returns a non-null object. A null return or an exception gives false and an error entry
        /// in the log.
        /// </summary>
        private bool TestModalForm(object form, object settings)
        {
            try
            {
                object callReturn = form.GetType().GetMethods()
                                    .First(v => v.Name == nameof(INonModalForm<bool>.GetSettings))
                                    .Invoke(form, new object[] { settings, true });

                if (callReturn != null)
                    return true;

                _logger.Error($"Загрузка формы {form.GetType().Name} прошла c ошибками");
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error($"При тестировании формы {form.GetType().Name} произошла ошибка: {ex.FullMessage()}");
                return false;
            }
        }

        /// <summary>
        /// A non-modal form reports through the callback passed to InitForm. Success becomes true
        /// only if that callback runs during the Invoke with non-null settings. If it is not called
        /// before InitForm returns, the test reports failure.
        /// </summary>
        private bool TestNonModalForm(object form, object settings)
        {
            try
            {
                var success = false;
                Action<object, object> act = (newSettings, worksheet) => success = newSettings != null;
                form.GetType().GetMethods().First(v => v.Name == nameof(INonModalForm<bool>.InitForm))
                    .Invoke(form, new[] { settings, (object)null, act });

                if (!success)
                    _logger.Error($"Загрузка формы {form.GetType().Name} прошла c ошибками");

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error($"При тестировании формы {form.GetType().Name} произошла ошибка: {ex.FullMessage()}");
                return false;
            }
        }

        /// <inheritdoc cref="CacheType"/>
        [Description("Очищает кэши")]
        public void ClearCache([Description("Список кэшей, которые нужно очистить (по умолчанию все)")] params object[] cacheTypes)
        {
            CacheType[] types;

            try
            {
                // When no cache types are given, the fallback is a one-element array holding
                // default(CacheType).
                types = BaseParamsParser.Parse((object)cacheTypes, new CacheType[] { default });
            }
            catch (Exception ex)
            {
                throw new ArgumentException($"Тип кэша указан некорректно. {ex.Message}");
            }

            // Any among the requested types clears everything in a single call, and the other
            // listed types are then not cleared individually.
            if (types.Any(v => v == CacheType.Any))
                _addin.ClearCaches(CacheType.Any);
            else
                types.ForEach(_addin.ClearCaches);
        }

        /// <inheritdoc cref="CacheType"/>
        [Description("Проверяет коды на наличие в указанном кэше и возвращает записи")]
        public ITableResult TestCache(
            [Description("Тип кэша (FintoolCache, CompaniesCache, IndexesCache, CurrenciesCache, CountriesCache, FuturesCache, MoexSecuritiesCache, TradingInstrumentsCache, OptionsCache)")] string cacheType,
            [Description("Коды")] object codes)
        {
            try
            {
                if (!BaseParamsParser.TryParse(cacheType, out CacheType cType))
                    throw new ArgumentException("Тип кэша указан некорректно");

                // Both arguments are parsed before any cache is touched, and every failure,
                // including an unsupported type from the local switch, becomes an error message in
                // the returned table rather than an exception.
                if (!BaseParamsParser.TryParse(codes, out TypedId[] ids))
                    throw new ArgumentException("Список кодов указан некорректно");

                // A null error message accompanies a successful result.
                return new TableResult(GetCacheItems(cType, ids), new ErrorMessage(null));
            }
            catch(Exception e)
            {
                return new TableResult(new ErrorMessage(e.FullMessage()));
            }

            IEnumerable<object> GetCacheItems(CacheType ct, TypedId[] typedIds)
            {
                var factory = EfirContainer.Resolve<CacheFactory>();

                switch (ct)
                {
                    case CacheType.FintoolCache:
                        return factory.GetCache<IFinToolCache>().CheckIdentifiers(typedIds);
                    case CacheType.CompaniesCache:
                        return factory.GetCache<ICompaniesCache>().CheckIdentifiers(typedIds);
                    case CacheType.IndexesCache:
                        return factory.GetCache<IIndexesCache>().CheckIdentifiers(typedIds);
                    case CacheType.FuturesCache:
                        return factory.GetCache<IFuturesCache>().CheckIdentifiers(typedIds);
                    case CacheType.MoexSecuritiesCache:
                        return factory.GetCache<IMoexSecuritiesCache>().CheckIdentifiers(typedIds);
                    case CacheType.TradingInstrumentsCache:
                        return factory.GetCache<ITradingInstrumentsCache>().CheckIdentifiers(typedIds);
                    case CacheType.OptionsCache:
                        return factory.GetCache<IOptionsCache>().CheckIdentifiers(typedIds);
                    case CacheType.DfaInstrumentsCache:
                        return factory.GetCache<IDfaInstrumentsCache>().CheckIdentifiers(typedIds);
                    default:
                        throw new ArgumentException("Указан неподдерживаемый тип кэша");
                }
            }
        }

        /// <inheritdoc cref="CacheState"/>
        [Description("Проверяет состояние кэшей")]
        public int GetCacheState(
            [Description("Тип кэша (FintoolCache, CompaniesCache, IndexesCache, CurrenciesCache, CountriesCache, FuturesCache, MoexSecuritiesCache, TradingInstrumentsCache, OptionsCache)")] string cacheType = null)
        {
            // The cache argument is optional. An empty value means all caches, and an unparsable
            // value throws instead of returning an error code.
            var factory = EfirContainer.Resolve<CacheFactory>();
            CacheType GetCacheType()
            {
                if (cacheType.IsNone())
                    return CacheType.Any;
                else
                    if (BaseParamsParser.TryParse(cacheType, out CacheType ct))
                        return ct;
                    else
                        throw new ArgumentException("Тип кэша указан некорректно");
            }

            var cacheTypeParsed = GetCacheType();

            if (cacheTypeParsed != CacheType.Any)
                return (int)factory.GetCache(cacheTypeParsed).CacheState;

            // Combined state for all caches: {NotLoaded, NotLoaded} gives NotLoaded, {Ok, Error}
            // gives Error, {Ok, Ok} gives ALL_CACHES_LOADED, and {Ok, NotLoaded} gives the plain
            // Ok code. An empty set counts as NotLoaded, because All is true on no elements.
            var caches = factory.GetAll().ToArray();

            if (caches.All(v => v.CacheState == CacheState.NotLoaded))
                return (int)CacheState.NotLoaded;

            if (caches.Any(v => v.CacheState == CacheState.Error))
                return (int)CacheState.Error;

            if (caches.All(v => v.CacheState == CacheState.Ok))
                return ALL_CACHES_LOADED;

            return (int)CacheState.Ok;
        }

        /// <inheritdoc cref="IAddinSystem.CheckSubscriptions(object)"/>
        [Description("Проверяет наличие подпискок для списка компонентов")]
        public ITableResult CheckSubscriptions(
            [Description("Список компонентов (названия функций листа, COM-методов и команд)")] object components)
        {
            if (!BaseParamsParser.TryParse(components, out string[] componentNames))
                return new TableResult(Enumerable.Empty<DhMethodFields>(), new ErrorMessage("Аргумент components является обязательным"));

            // Builds a lookup from every name a caller may use for a component to that component's
            // missing subscriptions. A UDF is keyed by its full name, a button by its full name
            // and handler, and a COM method by its full name and short method name. Other object
            // types add no keys.
            var subscriptionLackByKey = MenuFactory.GetAllObjects().SelectMany(o => {
                    var keys = Enumerable.Empty<string>();

                    if (o.ObjectType == RibbonMenu.ObjectTypeEnum.UDF)
                        keys = new[] { o.FullName };

                    if (o.ObjectType == RibbonMenu.ObjectTypeEnum.Button)
                        keys = new[] { o.FullName, o.Handler };

                    if (o.ObjectType == RibbonMenu.ObjectTypeEnum.ComMethod)
                        keys = new[] { o.FullName, o.GetShortComMethodName() };
                    
                    return keys.Select(key => (key, o.SubscriptionsLack));
                })
                .DistinctBy(o => o.key)
                .ToDictionaryInvariant(o => o.key, o => o.SubscriptionsLack);

            // All names are validated first, and one unknown name rejects the whole request with
            // an error listing every unknown name.
            var incorrectNames = componentNames.Except(subscriptionLackByKey.Keys);
            if (incorrectNames.Any())
                return new TableResult(Enumerable.Empty<DhMethodFields>(), new ErrorMessage($"В списке аргументов содержатся некоррекные названия компонентов: {string.Join(", ", incorrectNames)}"));

            // Missing methods of all requested components are merged, and each method appears once
            // in the result.
            var results = componentNames.SelectMany(n => subscriptionLackByKey[n])
                                               .Distinct()
                                               .Select(m => new DhMethodFields { DhMethod = m });

            return results.GetTableResult();
        }

        /// <inheritdoc cref="IAddinSystem.GetAddinComponents()"/>
        [Description("Возвращает имена компонентов надстройки RennoTra, требующих подписки")]
        public ITableResult GetAddinComponents()
        {
            // Only menu objects with subscriptions are listed. For buttons the name is the handler
            // and the description is the full name. UDFs and COM methods use their Supertip as the
            // description. Other types, and entries whose description is empty, are dropped.
            // Duplicates by name keep the first occurrence, and rows are sorted by type and then
            // by name.
            var components = MenuFactory.GetAllObjects()
                    .Select(o => {
                        AddinComponentFields component = null;

                        if(o.Subscriptions.HasNothing())
                            return null;

                        if (o.ObjectType == RibbonMenu.ObjectTypeEnum.UDF)
                            component = new AddinComponentFields(o.FullName, o.Supertip, o.ObjectType);

                        if (o.ObjectType == RibbonMenu.ObjectTypeEnum.Button)
                            component = new AddinComponentFields(o.Handler, o.FullName, o.ObjectType);
                        
                        if (o.ObjectType == RibbonMenu.ObjectTypeEnum.ComMethod)
                            component = new AddinComponentFields(o.GetShortComMethodName(), o.Supertip, o.ObjectType);

                        return component;
                    })
                    .NoNulls()
                    .Where(c => c.Description.HasAny())
                    .DistinctBy(o => o.Name)
                    .OrderBy(o => o.Type)
                    .ThenBy(o => o.Name);

            return components.GetTableResult();
        }

        /// <summary>
        /// Логирует ошибку и выбрасывает исключение
        /// </summary>
        private void LogAndThrow(string errText)
        {
            _logger.Error(errText);
            throw new Exception(errText);
        }

        /// <summary>
        /// Добавляет событие телеметрии с типом T16 - действие с шаблоном
        /// </summary>
        [Description("Добавить запись телеметрии шаблона")]
        public void AddTemplateTelemetry(
            [Description("Обработчик события")] string objectAction,
            [Description("Наименование шаблона")] string objectTypeName = null,
            [Description("Версия шаблона")] string objectTypeVersion = null)
        {
            // objectAction is required, and the three length checks then run in the order name,
            // action, version, so the first over-long argument is the one reported.
            if (objectAction.IsNone())
                throw new ArgumentNullException(nameof(objectAction));

            if (objectTypeName?.Length > 255)
                LogAndThrowMoreThan255(nameof(objectTypeName));

            if (objectAction?.Length > 255)
                LogAndThrowMoreThan255(nameof(objectAction));

            if (objectTypeVersion?.Length > 255)
                LogAndThrowMoreThan255(nameof(objectTypeVersion));

            Telemetry.AddTemplateRecord(objectAction, objectTypeName, objectTypeVersion);

            void LogAndThrowMoreThan255(string argName) => LogAndThrow($"Ошибка в AddTemplateTelemetry: Значение аргумента {argName} не должно превышать 255 символов");
        }


        /// <summary>
        /// Minimal IErrorMessage carrier. A null message accompanies a successful table result.
        /// </summary>
        private class ErrorMessage: IErrorMessage
        {
            public ErrorMessage(string message)
            {
                ErrorMsg = message; 
            }

            public string ErrorMsg { get; set; }
        } 
    }

}
