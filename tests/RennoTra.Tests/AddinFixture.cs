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
// GrantPrivilege: a subscription privilege, e.g. "POST /Info/ExchangeTree" (a command's ribbon button stays disabled
// without the privileges of its DataHub methods); the add-in then re-reads them as the ribbon's "update subscriptions" does.
// SubmitForm: the settings form of a type that a command opened: fill sets what the user types or picks (its controls by
// name: form.Controls.Find(name, true)), then its OK (or the button press picks) is pressed once enabled (as after a background load of codes).
// A modal form: RunCommand returns once it is shown, and SubmitForm confirms it and waits for the command's call to end.
// OnFormThread: a form shown from a background thread while the Excel thread waits (Task.Run the command).
// Call / RunCommand / CallCom / Sheet / OnExcelThread: a worksheet function, a ribbon command, a COM class's
// method, the active sheet's filled cells (address -> value), anything else on the Excel thread (Host, Excel).
// Requests: the stand-in's request log ("POST /v2/Archive/CurrencyRate -> 200").
// Messages: the message boxes shown ("Информация: text"); each is answered with its first button (OK, Yes) at once.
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
using System.Windows.Forms;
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
        private (ManualResetEventSlim Shown, HashSet<Form> Open) _running = (new ManualResetEventSlim(), new HashSet<Form>());
        private Action _modalCall;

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
            // As shipped: an earlier run's saved connection settings name that run's stand-in.
            File.Copy(Path.Combine(bin, "Shipped", "rennotra-462.xml"), Path.Combine(bin, "rennotra-462.xml"), true);

            _excelThread = new Thread(() =>
            {
                // A modal form runs its own message loop on the Excel thread: from it this timer serves the queue, and lets
                // the call that opened the form return (RunCommand returns, SubmitForm confirms the form).
                // The calls are posted to the loop rather than run in the tick, so that the timer ticks on in the forms they open.
                var modalTimer = new System.Windows.Forms.Timer { Interval = 50 };
                var loop = new Control();
                _ = loop.Handle;
                var answered = new HashSet<Form>();
                modalTimer.Tick += (s, e) =>
                {
                    // A message box (RennoTra.UI.MessageBox, Mono's MessageBoxForm) is answered with its first button (OK, Yes).
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm" && answered.Add(f)).ToList())
                    {
                        Messages.Enqueue(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        ((Button[])box.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box))[0].PerformClick();
                    }
                    if (Application.OpenForms.Cast<Form>().Any(f => f.Modal && f.Visible && !_running.Open.Contains(f) && !answered.Contains(f)))
                        _running.Shown.Set();
                    while (_excelQueue.TryTake(out var queued))
                        loop.BeginInvoke(queued);
                };
                modalTimer.Start();
                // Between calls the thread handles its window messages as Excel's does, among them a call that a modal
                // form's loop took from the queue just before it ended.
                while (!_excelQueue.IsCompleted)
                {
                    if (_excelQueue.TryTake(out var action, 50))
                        action();
                    else
                        Application.DoEvents();
                }
            }) { IsBackground = true, Name = "Excel" };
            _excelThread.SetApartmentState(ApartmentState.STA);
            _excelThread.Start();
            Host = OnExcelThread(() => Host.Load(Path.Combine(bin, "RennoTra.dll")));
        }

        public DataHubServer Server { get; }

        public Host Host { get; }

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        /// <summary>The message boxes shown, as "caption: text", each answered with its first button (OK, Yes).</summary>
        public ConcurrentQueue<string> Messages { get; } = new ConcurrentQueue<string>();

        public void WriteRecords(string endpoint, bool one, params object[] records) => Server.WriteRecords(endpoint, records, one);

        public void GrantPrivilege(params string[] codes)
        {
            foreach (var code in codes)
                Server.GrantPrivilege(code);
            OnExcelThread(() => Host.AddinAssembly.GetType("RennoTra.Ribbon.MenuFactory", true).GetMethod("GetAllObjects").Invoke(null, new object[] { true }));
        }

        public TForm SubmitForm<TForm>(Action<TForm> fill = null, Func<TForm, Button> press = null) where TForm : Form
        {
            var submitted = OnExcelThread(() =>
        {
            TForm form = null;
            if (!Host.WaitUntil(() => (form = Application.OpenForms.OfType<TForm>().LastOrDefault(f => f.Visible)) != null, Host.Timeout))
                throw new InvalidOperationException($"No {typeof(TForm).Name} is open.");
            fill?.Invoke(form);
            IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(ch => new[] { ch }.Concat(All(ch)));
            var ok = press?.Invoke(form) ?? form.AcceptButton as Button ?? All(form).OfType<Button>().First(b => b.Text.Trim() == "OK" || b.Text.Trim() == "ОК");
            if (!Host.WaitUntil(() => ok.Enabled && ok.Visible, Host.Timeout))
                throw new InvalidOperationException($"The OK button of {typeof(TForm).Name} stays disabled.");
            ok.PerformClick();
            Host.Pump();
            return form;
        });
            // The call that opened a modal form ends once the form is confirmed.
            var modalCall = _modalCall;
            _modalCall = null;
            modalCall?.Invoke();
            return submitted;
        }

        /// <summary>
        /// A form that a command shows from a background thread while the Excel thread waits for it (start the command
        /// with Task.Run(() => RunCommand(…))): waits until it is shown, then runs act on the form's own thread.
        /// </summary>
        public void OnFormThread<TForm>(Action<TForm> act) where TForm : Form
        {
            TForm form = null;
            bool Shown()
            {
                try { return (form = Application.OpenForms.Cast<Form>().ToList().OfType<TForm>().LastOrDefault(f => f.Visible)) != null; }
                catch (InvalidOperationException) { return false; }
            }
            if (!SpinWait.SpinUntil(Shown, Host.Timeout))
                throw new InvalidOperationException($"No {typeof(TForm).Name} is open.");
            form.Invoke(new Action(() => act(form)));
        }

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
            ManualResetEventSlim done = new ManualResetEventSlim(), shown = new ManualResetEventSlim();
            _excelQueue.Add(() =>
            {
                var outer = _running;
                _running = (shown, new HashSet<Form>(Application.OpenForms.Cast<Form>()));
                try { result = call(); }
                catch (Exception e) { error = e; }
                finally { _running = outer; done.Set(); }
            });
            var timeout = Host?.Timeout ?? TimeSpan.FromMinutes(2);
            void Finish()
            {
                if (!done.Wait(timeout))
                {
                    // Leave no form open behind a failed call, so the Excel thread comes back for the next tests.
                    foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
                        form.BeginInvoke(new Action(form.Close));
                    done.Wait(TimeSpan.FromSeconds(10));
                    throw new TimeoutException("The Excel thread is still busy (a modal form?).");
                }
                if (error != null)
                    ExceptionDispatchInfo.Capture(error).Throw();
            }
            // A call that opened a modal form returns with it open; SubmitForm ends it.
            if (WaitHandle.WaitAny(new[] { done.WaitHandle, shown.WaitHandle }, timeout) == 1 && !done.IsSet)
                _modalCall = Finish;
            else
                Finish();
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
