// Stand-in for Excel-DNA's ExcelDnaUtil, ExcelIntegration and IExcelAddIn: the in-memory Excel
// application (NetOffice stand-in), the add-in assemblies the host loaded, the handler of
// exceptions that worksheet functions leave unhandled.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ExcelDna.Integration
{
    /// <summary>An add-in class Excel-DNA creates when it loads the add-in (AutoOpen) and unloads it (AutoClose).</summary>
    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    public static class ExcelDnaUtil
    {
        private static object _application;

        /// <summary>The Excel application: the in-memory Excel, started on first use unless the host gave one.</summary>
        public static object Application
        {
            get => _application ?? (_application = new NetOffice.ExcelApi.Application());
            set => _application = value;
        }

        /// <summary>The host shows no function wizard.</summary>
        public static bool IsInFunctionWizard() => false;
    }

    public delegate object UnhandledExceptionHandler(object exceptionObject);

    public static class ExcelIntegration
    {
        private static readonly List<Assembly> Exported = new List<Assembly>();
        internal static UnhandledExceptionHandler ExceptionHandler;

        /// <summary>Host side: an assembly the add-in exports (its functions, commands, ribbons).</summary>
        public static void AddExportedAssembly(Assembly assembly)
        {
            if (!Exported.Contains(assembly)) Exported.Add(assembly);
        }

        public static IEnumerable<Assembly> GetExportedAssemblies() => Exported.ToArray();

        public static void RegisterUnhandledExceptionHandler(UnhandledExceptionHandler exceptionHandler) => ExceptionHandler = exceptionHandler;
    }
}
