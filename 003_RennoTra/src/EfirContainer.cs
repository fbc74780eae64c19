/*
 * A static Autofac composition root that builds the add-in's container and resolves services from
 * it. Static fields set up logging, folders, application settings and connection settings when the
 * type first loads, while the container itself is built only when Container is first read. Resolve
 * sends every lookup through TryResolve and returns null, with a log entry, instead of throwing.
 * Registration is a chain of builder extensions, several of which scan assemblies by reflection
 * and map each interface found to the first matching class. The ContainerBuilder hook runs last in
 * that chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Mappers;
using RennoTra.Models;
using RennoTra.Models.Connection;
using RennoTra.Providers;
using Microsoft.Extensions.Configuration;
using Efir.DataHub.Models;
using ConnectionSettings = RennoTra.Models.Connection.ConnectionSettings;

namespace RennoTra
{
    public static class EfirContainer
    {
        /// <summary>
        /// Declared first because static initializers run in textual order, and both _addInLogger
        /// and LoadConfigurationStorage's error path read it during type initialization.
        /// </summary>
        static readonly LogManager _logManager = CreateLogManager();

        static readonly IAddInLogger _addInLogger = _logManager.CreateLogger();

        public static AppFolders AppFolders { get; } = new AppFolders(PathHelper.GetRootDir());

        /// <summary>
        /// Needs AppFolders, which is initialized just above. Only the appSettings part of the
        /// loaded result is kept.
        /// </summary>
        static IAppSettings _appSettings = AddinSettings.FromFile(AppFolders.AppSettingsFile).appSettings;

        /// <summary>
        /// The IAppSettings registration reads this property on every resolution, so an assignment
        /// here is seen by components resolved afterwards.
        /// </summary>
        public static IAppSettings AppSettings
        {
            get => _appSettings;
            set => _appSettings = value;
        }

        /// <summary>
        /// Passing false skips network probing, so when no host is configured the first
        /// DataHubHosts entry is taken as is. This must stay below AppFolders and _appSettings,
        /// which the loader reads.
        /// </summary>
        public static ConnectionSettings ConnectionSettings { get; set; } = LoadConfigurationStorage(false);

        /// <summary>
        /// Lazy delays Build until Container is first accessed, so the ContainerBuilder hook must
        /// be assigned before any resolution.
        /// </summary>
        static readonly Lazy<IContainer> _container = new Lazy<IContainer>(RegisterProviderTypes);

        /// <summary>
        /// Forwards to the static members so that consumers can take IEfirContainer as a
        /// dependency; it is registered as a singleton.
        /// </summary>
        class ContainerInstance : IEfirContainer
        {
            public IAppSettings AppSettings => EfirContainer.AppSettings;
            public AppFolders AppFolders => EfirContainer.AppFolders;
            public object Resolve(Type type) => EfirContainer.Resolve(type);
            public T Resolve<T>() => EfirContainer.Resolve<T>();
        }

        public static IContainer Container => _container.Value;

        /// <summary>
        /// Invoked once, after all default registrations, so its registrations take precedence
        /// under Autofac's last-wins rule. Setting it after the container is built has no effect.
        /// </summary>
        public static Action<ContainerBuilder> ContainerBuilder { get; set; }

        public static T Resolve<T>() => (T) Resolve(typeof(T));

        /// <summary>
        /// Returns null in three cases: a null type, an exception thrown while the component is
        /// activated, which is logged, and a type that is not registered, which is logged by name.
        /// </summary>
        public static object Resolve(Type type)
        {
            if (type == null)
                return null;

            try
            {
                if (Container.TryResolve(type, out var entity))
                    return entity;
            }
            catch (Exception ex)
            {
                _addInLogger?.Error(ex.FullMessage());
                return null;
            }

            // This log call goes back through Resolve, and it works because the logger itself is
            // registered.
            Resolve<IAddInLogger>()?.Error($"Запрошенный компонент {type.Name} не зарегистрирован в контейнере");
            return null;
        }

        /// <summary>
        /// Reads the config file and falls back to empty settings on any read error. When custom
        /// settings are off and no DataHub host is set, it tries DataHubHosts in order. For
        /// example, with hosts a and b, if pinging a throws (the exception is logged) and b
        /// answers, b is used. If none answers, Host ends up null.
        /// </summary>
        public static ConnectionSettings LoadConfigurationStorage(bool makePing = true)
        {
            ConnectionSettings TryReadFile()
            {
                try
                {
                    return ExcelConfig.Load(AppFolders.AddInConfigPath);
                }
                catch (Exception ex)
                {
                    _addInLogger.Error($"Ошибка загрузки конфигурационного файла '{AppFolders.AddInConfigPath}': {ex.FullMessage()}");
                    return new ConnectionSettings();
                }
            }

            var settings = TryReadFile();

            // The local functions below capture this list and the makePing flag.
            var hosts = AppSettings.DataHubHosts;

            TcpSettings GetProbedDatahubHost()
            {
                return new TcpSettings
                {
                    Host = GetFirstHost(),
                    Name = "datahub"
                };
            }

            string GetFirstHost()
            {
                foreach (var host in hosts)
                {
                    if (IsPingOk(host))
                        return host;
                }

                return null;
            }

            bool IsPingOk(string addinHost)
            {
                if (!makePing)
                    return true;

                var dataHubSettings = settings.GetDataHubSettings();

                dataHubSettings.Host = addinHost;
                // A client is created and disposed for each host that is probed.
                using (dataHubSettings.GetHttpClient())
                {
                    try
                    {
                        // A host counts as reachable only when the ping result is non-null. Any
                        // exception counts as unreachable.
                        return dataHubSettings.GetPing() != null;
                    }
                    catch (Exception e)
                    {
                        _addInLogger.ErrorException($"Exception during ping {addinHost}", e);
                        return false;
                    }
                }
            }

            if (!settings.UseCustomDatahubSettings)
            {
                // A host that is already configured is kept, and the probe runs only when none is
                // set.
                if (settings.DataHubConnectionSettings == null || settings.DataHubConnectionSettings.Host.IsNone())
                {
                    settings.DataHubConnectionSettings = GetProbedDatahubHost();
                    settings.UseCustomDatahubSettings = true;
                }
            }

            return settings;
        }

        /// <summary>
        /// Each class assignable to T is registered as its own type with the default per-dependency
        /// lifetime. T itself counts if it is in the list.
        /// </summary>
        public static ContainerBuilder RegisterInheritors<T>(this ContainerBuilder builder, IEnumerable<Type> classes)
        {
            var baseType = typeof(T);
            classes.Where(baseType.IsAssignableFrom).ForEach(type => builder.RegisterType(type));
            return builder;
        }

        /// <summary>
        /// Scans the given assemblies, this assembly and TInterface's assembly, and Distinct
        /// removes repeated types. For each interface derived from TInterface, excluding TInterface
        /// itself, the first concrete implementing class is registered as that interface only. For
        /// example, with IFooInit : IControlInitializer and FooInit implementing it, FooInit is
        /// registered as IFooInit.
        /// </summary>
        public static ContainerBuilder RegisterImplementators<TInterface>(this ContainerBuilder builder, bool singleInstance, params Assembly[] assemblies)
        {
            var tifc = typeof(TInterface);
            var allTypes = assemblies.SelectMany(a => a.GetTypes())
                .Concat(Assembly.GetExecutingAssembly().GetTypes())
                .Concat(tifc.Assembly.GetTypes())
                .Distinct().ToArray();

            var classes = allTypes.Where(t => t.IsClass && !t.IsAbstract && tifc.IsAssignableFrom(t));

            allTypes
                .Where(t => t.IsInterface && tifc.IsAssignableFrom(t) && t != tifc)
                .ForEach(ifc =>
                {
                    // When several classes implement the interface, only the first in enumeration
                    // order is registered. Interfaces that have no implementation are skipped.
                    var cls = classes.FirstOrDefault(ifc.IsAssignableFrom);
                    if (cls == null)
                        return;

                    var reg = builder.RegisterType(cls).As(ifc);
                    if (singleInstance)
                        reg.SingleInstance();
                });

            return builder;
        }

        static IContainer RegisterProviderTypes()
        {
            var builder = new ContainerBuilder();

            builder.Register(context => AppFolders).SingleInstance();
            // InstancePerDependency together with a lambda means the current AppSettings value is
            // read on every resolution rather than captured once.
            builder.Register(context => AppSettings).As<IAppSettings>().InstancePerDependency();
            builder.Register(context => MemoryCache.Default).As<IMemoryCache>().SingleInstance();

            builder.RegisterType<SessionService>().As<ISessionService>().SingleInstance();
            builder.RegisterType<CancellationSource>().As<ICancellationSource>().SingleInstance();

            builder.RegisterType<CacheFactory>().SingleInstance();

            builder.RegisterType<StateObject>().SingleInstance();
            builder.RegisterType<DataHubAdapter.GenericAdapters.BridaZoApi>().As<IBridaZoApi>();
            builder.RegisterType<ElrolorMapper>().As<IEfirMapper>();
            builder.RegisterType<ModelFieldsProvider>().As<IModelFieldsProvider>();
            builder.RegisterType<CurrencyResolver>();
            builder.RegisterType<ContainerInstance>().SingleInstance().As<IEfirContainer>();
            builder.RegisterType<ConnectionManager>().As<IConnectionManager>().SingleInstance();
            builder.RegisterType<Database>().As<ILocalStorage>().As<IBaseLocalStorage>().SingleInstance();
            builder.RegisterType<TypesParser>().As<ITypesParser>().SingleInstance();

            // Caches come from the singleton CacheFactory. The Func registrations defer resolution
            // until the delegate is called.
            builder
                .RegisterCache<ITradingInstrumentsCache>()
                .RegisterCache<IRuPriceSecuritiesCache>()
                .RegisterCache<IMoexSecuritiesCache>()
                .RegisterCache<IOptionsCache>()
                .RegisterCache<IFuturesCache>()
                .RegisterCache<ICurrenciesCache>()
                .RegisterCache<ICountriesCache>()
                .RegisterCache<IIndexesCache>()
                .RegisterCache<ICompaniesCache>()
                .RegisterCache<IFinToolCache>()
                .RegisterCache<IDfaInstrumentsCache>()
                .RegisterAsFunc<IUpdateFoundDialog>()
                .RegisterAsFunc<ISystemApi>()
                .RegisterLogger()
                .RegisterApis()
                .RegisterProviders()
                .RegisterImplementators<IControlInitializer>(true)
                .RegisterImplementators<ISettingValidator>(true);

            ContainerBuilder?.Invoke(builder);

            return builder.Build();
        }

        /// <summary>
        /// Uses the relative Configs/appsettings.json if it exists, and otherwise the embedded test
        /// configuration. The same file under the root directory is then added as an optional
        /// source. Because later sources override earlier keys, the root-directory file wins when
        /// it is present.
        /// </summary>
        static LogManager CreateLogManager()
        {
            var builder = new ConfigurationBuilder();

            if (System.IO.File.Exists("Configs/appsettings.json"))
                builder.AddJsonFile("Configs/appsettings.json");
            else
                builder.AddJsonStream(new System.IO.MemoryStream(ResourceData.TestConfig));

            var path = PathHelper.GetRootDir();
            var config = builder
                .SetBasePath(path)
                .AddJsonFile("Configs/appsettings.json", optional: true)
                .Build();

            return new LogManager(config);
        }

        static ContainerBuilder RegisterLogger(this ContainerBuilder builder)
        {
            builder.Register(ctx => _logManager).SingleInstance();
            builder.Register(context => _addInLogger).SingleInstance();
            return builder;
        }

        /// <summary>
        /// Registered with the default lifetime, so every resolution asks the factory again.
        /// Whether the same cache instance comes back depends on CacheFactory.
        /// </summary>
        static ContainerBuilder RegisterCache<T>(this ContainerBuilder builder) where T : class, ITypedCache
        {
            builder
                .Register(context => Resolve<CacheFactory>().GetCache<T>())
                .As<T>();
            return builder;
        }

        /// <summary>
        /// The delegate resolves through the static Resolve on every call, so it yields null
        /// instead of throwing when T is missing.
        /// </summary>
        static ContainerBuilder RegisterAsFunc<T>(this ContainerBuilder builder)
        {
            builder.Register(context => new Func<T>(() => Resolve<T>())).As<Func<T>>();
            return builder;
        }

        /// <summary>
        /// For each concrete class whose direct base is BaseAdapter, the first implemented
        /// interface becomes the service. If a concrete subclass of that class exists, the subclass
        /// is used instead. For example, with FooApi : BaseAdapter, IFooApi and FooApiEx : FooApi,
        /// IFooApi is built by IClientAdapter.CreateApi(FooApiEx) on each resolution.
        /// </summary>
        static ContainerBuilder RegisterApis(this ContainerBuilder builder)
        {
            var baseAdaper = typeof(BaseAdapter);
            var classes = baseAdaper.Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract);

            classes
                .Where(t => t.BaseType == baseAdaper)
                .Select(g => new
                {
                    Interface = g.GetTypeInfo().ImplementedInterfaces.First(),
                    Class = classes.FirstOrDefault(c => c.BaseType == g) ?? g
                })
                .ForEach(pair =>
                {
                    builder.Register(context =>
                            Resolve<IClientAdapter>().CreateApi(pair.Class))
                        .As(pair.Interface);
                });

            return builder;
        }

        /// <summary>
        /// Every interface in this assembly whose name ends in "Provider" is mapped to the first
        /// concrete class implementing it. The explicit registrations below then override those
        /// mappings with specific lifetimes.
        /// </summary>
        static ContainerBuilder RegisterProviders(this ContainerBuilder builder)
        {
            var types = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.IsInterface || t.IsClass && !t.IsAbstract).ToList();

            types
                .Where(t => t.IsInterface && t.Name.EndsWith("Provider"))
                .ToList()
                .Select(i => new {Interface = i, Class = types.First(t => t.IsClass && i.IsAssignableFrom(t))})
                .ForEach(pair =>
                {
                    builder.RegisterType(pair.Class).As(pair.Interface);
                });

            builder.RegisterType<UniversalFieldsProvider>().As<IUniversalFieldsProvider>().SingleInstance();
            builder.RegisterType<EquityIndexesProvider>().As<IEquityIndexesProvider>().SingleInstance();
            builder.RegisterType<CalendarProvider>().As<ICalendarProvider>();
            builder.RegisterType<MarketRiskDataProvider>().As<IMarketRiskDataProvider>();
            builder.RegisterType<FintoolsRiskGroupParamsProvider>().As<IRiskGroupParamsProvider>();
            // Autofac applies decorators in registration order, each one wrapping the previous.
            // FintoolsRiskGroupParamsProvider is therefore the innermost and
            // CurrenciesRiskGroupParamsProvider the outermost, so reordering these lines changes
            // the call chain.
            builder.RegisterDecorator<DerivativesRiskGroupParamsProvider, IRiskGroupParamsProvider>();
            builder.RegisterDecorator<IndexesRiskGroupParamsProvider, IRiskGroupParamsProvider>();
            builder.RegisterDecorator<Providers.Risk.CommoditiesRiskGroupParamsProvider, IRiskGroupParamsProvider>();
            builder.RegisterDecorator<CurrenciesRiskGroupParamsProvider, IRiskGroupParamsProvider>();

            return builder;
        }
    }
}
