// The add-in started once for all job tests, as the program joins it: the DataHub stand-in runs
// in-process on a free loopback port with an empty temporary data folder, Configs/appsettings.json
// in the test output points DataHubHosts at it, local storage starts empty (so the add-in logs on),
// and the host stand-in loads RennoTra.dll (AutoOpen, ribbon) on an STA thread of its own, the
// "Excel thread", on which every call into the add-in runs.
//
// Use:
//   [Collection(AddinFixture.Collection)]
//   public class SomeJobTests
//   {
//       private readonly AddinFixture _addin;
//       public SomeJobTests(AddinFixture addin) => _addin = addin;
//
//       [Fact]
//       public void Job()
//       {
//           _addin.WriteRecords("Archive/CurrencyRate", true, new { from = "USD", to = "RUB", date = "2024-01-10", rate = 90.3 });
//           Assert.Equal(90.3, _addin.Call("EfirCurrencyRate", "USD", "RUB", new DateTime(2024, 1, 10)));
//           _addin.RunCommand("MSFOReportFields");            // ribbon button: control id, command class or label
//           _addin.WaitUntil(() => _addin.Sheet().Count > 1); // commands write from a background task
//       }
//   }
// WriteRecords: records of an endpoint "Controller/Method" (one = true: the endpoint answers one record).
// GrantPrivilege: a subscription privilege; the add-in reads them when it logs on or refreshes subscriptions.
// Call / RunCommand / CallCom / Sheet / OnExcelThread: a worksheet function, a ribbon command, a COM class's
// method, the active sheet's filled cells (address -> value), anything else on the Excel thread (Host, Excel).
// Requests: the stand-in's request log ("POST /v2/Archive/CurrencyRate -> 200").
// A command that takes a cache builds CacheFactory, which first reads Moex/derivatives-uderlying-assets: write those records.
// Every test that touches the add-in belongs to this collection: the add-in's registration and container are static.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using DataHubStandIn;
using ExcelHost;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RennoTra.Tests
{
    public sealed class AddinFixture : IDisposable
    {
        public const string Collection = "Add-in";

        private readonly BlockingCollection<Action> _excelQueue = new BlockingCollection<Action>();
        private readonly Thread _excelThread;

        public AddinFixture()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            // Excel-DNA's domain has the add-in's folder as its base, ending in a separator as PathHelper.GetRootDir
            // expects; Mono leaves the base that xunit gives the test domain without one (getSetup: Mono's live setup).
            if (!bin.EndsWith(Path.DirectorySeparatorChar.ToString()))
                ((AppDomainSetup)typeof(AppDomain).GetMethod("getSetup", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(AppDomain.CurrentDomain, null)).ApplicationBase = bin += Path.DirectorySeparatorChar;
            Server = DataHubServer.Start(0, Path.Combine(Path.GetTempPath(), "DataHub-" + Guid.NewGuid().ToString("N")));
            Server.Log = Requests.Enqueue;

            var settingsFile = Path.Combine(bin, "Configs", "appsettings.json");
            var settings = JObject.Parse(File.ReadAllText(settingsFile));
            settings["appSettings"]["DataHubHosts"] = new JArray(Server.Address.TrimEnd('/'));
            File.WriteAllText(settingsFile, settings.ToString());
            if (Directory.Exists(Path.Combine(bin, "Storage")))
                Directory.Delete(Path.Combine(bin, "Storage"), true);

            _excelThread = new Thread(() =>
            {
                foreach (var action in _excelQueue.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "Excel" };
            _excelThread.SetApartmentState(ApartmentState.STA);
            _excelThread.Start();
            Host = OnExcelThread(() => Host.Load(Path.Combine(bin, "RennoTra.dll")));
        }

        public DataHubServer Server { get; }

        public Host Host { get; }

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public void WriteRecords(string endpoint, bool one, params object[] records) => Server.WriteRecords(endpoint, records, one);

        public void GrantPrivilege(string code) => Server.GrantPrivilege(code);

        public object Call(string function, params object[] args) => OnExcelThread(() => Host.Call(function, args));

        public void RunCommand(string idOrClass) => OnExcelThread(() => Host.RunCommand(idOrClass));

        public object CallCom(string progId, string method, params object[] args) => OnExcelThread(() => Host.CallCom(progId, method, args));

        public Dictionary<string, object> Sheet() => OnExcelThread(() => Host.FilledCells().ToDictionary(c => c.Address, c => c.Value));

        /// <summary>Keeps Excel's message loop running until the condition holds (checked on the Excel thread) or the time is up.</summary>
        public bool WaitUntil(Func<bool> condition, int seconds = 30) => OnExcelThread(() => Host.WaitUntil(condition, TimeSpan.FromSeconds(seconds)));

        public void OnExcelThread(Action action) => OnExcelThread(() => { action(); return true; });

        /// <summary>Runs on the Excel thread and hands back its result or exception; a call that outlasts Host.Timeout fails.</summary>
        public T OnExcelThread<T>(Func<T> call)
        {
            if (Thread.CurrentThread == _excelThread)
                return call();
            var result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _excelQueue.Add(() =>
                {
                    try { result = call(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(Host?.Timeout ?? TimeSpan.FromMinutes(2)))
                    throw new TimeoutException("The Excel thread is still busy (a modal form?).");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Dispose()
        {
            OnExcelThread(Host.Close);
            _excelQueue.CompleteAdding();
            Server.Dispose();
            Directory.Delete(Server.DataFolder, true);
        }
    }

    [CollectionDefinition(AddinFixture.Collection)]
    public class AddinCollection : ICollectionFixture<AddinFixture>
    {
    }

    internal static class TestsModule
    {
        /// <summary>
        /// Runs before any test. Under Mono the CodePagesEncodingProvider that MsfoXmlWriter registers fails for
        /// the default code page (a Windows call), which HttpListener reads once, on its first request; reading it
        /// now keeps the DataHub stand-in answering whichever test registers the provider first.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize() => RuntimeHelpers.RunClassConstructor(
            typeof(System.Net.HttpListener).Assembly.GetType("System.Net.HttpListenerRequestUriBuilder", true).TypeHandle);
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
