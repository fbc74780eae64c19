/*
 * Builds the add-in's Autofac registrations and routes all resolution through EfirContainer. On
 * first access, the static constructor caches the assembly's concrete classes, then installs
 * BuildContainer as EfirContainer's builder and Resolve as ElrolorMapper's resolver.
 */
using Autofac;
using Common;
using DataHubAdapter;
using RennoTra.Commands;
using RennoTra.EfirFunctions;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using RennoTra.Ribbon;
using RennoTra.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoTra
{
    /// <summary>
    /// Resolution point for the add-in: the static constructor hands the container build step to
    /// EfirContainer and the resolver to ElrolorMapper, so both only work after this class has been
    /// touched.
    /// </summary>
    static class Container
    {
        static readonly List<Type> _classes;
        static Container()
        {
            // Filled before the hooks are set, so BuildContainer never sees a null list.
            _classes = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract)
                .ToList();
            EfirContainer.ContainerBuilder = BuildContainer;
            ElrolorMapper.Resolver = Resolve;
        }

        public static T Resolve<T>()
            => EfirContainer.Resolve<T>();

        public static object Resolve(Type type)
            => EfirContainer.Resolve(type);

        static void BuildContainer(ContainerBuilder builder)
        {
            // The lambdas read Instance and Session at resolve time, not when the container is
            // built.
            builder.Register(context => EfirRibbon.Instance).As<IEfirRibbon>();
            builder.Register(context => EfirAddin.Instance).As<IEfirAddin>();

            // Both interfaces share one registration, and each resolve of either creates a new
            // Excel.
            builder.RegisterType<Excel>().As<IExcel>().As<IExcelCaller>()
                .InstancePerDependency();

            builder.Register(context => EfirAddin.Session).As<IClientAdapter>();

            builder.RegisterType<OperationsFactory>().As<IOperationsFactory>();

            builder.RegisterType<FunctionRequirements>();

            builder.RegisterType<MarketRiskDataLoader>();

            builder.RegisterType<CancellationSource>().As<ICancellationSource>();

            // Forms are found in the assembly containing MessageBox; commands and functions come
            // from the cached class list.
            builder.RegisterImplementators<IForm>(false, typeof(MessageBox).Assembly)
                .RegisterInheritors<IEfirCommand>(_classes)
                .RegisterInheritors<BaseFunction>(_classes);
        }
    }
}
