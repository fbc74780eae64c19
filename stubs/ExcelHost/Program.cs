// Stand-in for Excel as the host of the add-in: the command line of ExcelHost, which loads the
// add-in (Host) and runs the steps its arguments or a script file give, printing their results.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDna.Registration;
using NetOffice.ExcelApi;

namespace ExcelHost
{
    /// <summary>
    /// Takes an optional leading "--addin path" pair, otherwise choosing RennoTra.dll beside the
    /// executable or the add-in's build output of the same configuration. When the add-in's folder
    /// differs from the current base directory, the program re-runs itself in a new AppDomain
    /// rooted there, passing "--addin" and the remaining steps, and exits with that run's code.
    /// Otherwise it loads the add-in with WaitForForms set, and Run works through the steps in
    /// order, each print headed by a "&gt; title" line. A "--script" step feeds the file's steps
    /// back into Run recursively. Exit codes are 2 for no steps (usage printed), 1 for any
    /// exception and 0 on success.
    /// </summary>
    public static class Program
    {
        private const string Usage = @"ExcelHost [--addin path/RennoTra.dll] step...
Steps (as many as wanted, in order):
  --list                          the registered worksheet functions, commands and ribbon buttons
  =Name(arg1, arg2, ...)          calls a worksheet function from the active cell and prints its value or array;
                                  arguments: ""text"", numbers, TRUE/FALSE, dates (2024-01-31), {a,b}, A1 or A1:B2
  --command <id|class|label>      clicks a ribbon button (by control id, command class or label)
  --com <ProgId> <Method> [args]  creates a COM class of the add-in (ProgId or full name) and calls the method;
                                  A1:B2 and {{a,b},{c,d}} go as a macro's Range(""A1:B2"").Value, a 1-based 2-D array;
                                  Range(A1:B2) goes as the Range itself
  --set <cell> <value>            types a value (or =formula) into a cell of the active sheet
  --sheet                         prints the active sheet's filled cells
  --wait [seconds]                keeps Excel's message loop running (default 5 s)
  --script <file>                 runs the steps of a file, one a line (# starts a comment)";

        [STAThread]
        public static int Main(string[] args)
        {
            var steps = args.ToList();
            var addin = DefaultAddin();
            if (steps.Count > 1 && steps[0] == "--addin")
            {
                addin = Path.GetFullPath(steps[1]);
                steps.RemoveRange(0, 2);
            }
            if (steps.Count == 0)
            {
                Console.WriteLine(Usage);
                return 2;
            }

            var folder = Path.GetDirectoryName(addin) + Path.DirectorySeparatorChar;
            if (!Host.SameFolder(folder, AppDomain.CurrentDomain.BaseDirectory))
            {
                // Excel-DNA runs an add-in in a domain of its own whose base directory is the add-in's folder.
                var setup = new AppDomainSetup { ApplicationBase = folder };
                if (File.Exists(addin + ".config"))
                    setup.ConfigurationFile = addin + ".config";
                var domain = AppDomain.CreateDomain("RennoTra", null, setup);
                Environment.Exit(domain.ExecuteAssembly(typeof(Program).Assembly.Location, new[] { "--addin", addin }.Concat(steps).ToArray()));
            }

            try
            {
                var host = Host.Load(addin);
                host.WaitForForms = true;
                Run(host, steps);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        /// <summary>RennoTra.dll beside the host, else the add-in's build output of the same configuration.</summary>
        private static string DefaultAddin()
        {
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var own = Path.Combine(bin.FullName, "RennoTra.dll");
            // stubs/ExcelHost/bin/<Configuration>/<framework>/ -> 003_RennoTra/bin/<Configuration>/<framework>/
            return File.Exists(own) ? own
                : Path.GetFullPath(Path.Combine(bin.FullName, "..", "..", "..", "..", "..", "003_RennoTra", "bin", bin.Parent.Name, bin.Name, "RennoTra.dll"));
        }

        public static void Run(Host host, IList<string> steps)
        {
            for (var i = 0; i < steps.Count; i++)
            {
                var step = steps[i];
                string Next() => i + 1 < steps.Count ? steps[++i] : throw new ArgumentException($"{step} needs a value.\n{Usage}");
                bool HasArgument() => i + 1 < steps.Count && !steps[i + 1].StartsWith("--") && !steps[i + 1].StartsWith("=");

                if (step.StartsWith("="))
                {
                    // The shell splits a formula at its spaces: the parts are joined up to the closing bracket.
                    while (step.Count(c => c == '(') > step.Count(c => c == ')') && i + 1 < steps.Count)
                        step += " " + steps[++i];
                    Print(step, Host.Format(host.Evaluate(step)));
                    continue;
                }

                switch (step)
                {
                    case "--list":
                        Print("Worksheet functions", string.Join(Environment.NewLine, ExcelRegistration.Functions.Values.OrderBy(f => f.FunctionAttribute.Name)
                            .Select(f => $"{f.FunctionAttribute.Name}({string.Join(", ", f.ParameterRegistrations.Select(p => p.ArgumentAttribute.Name))})")));
                        Print("Commands", string.Join(Environment.NewLine, host.CommandNames.OrderBy(n => n)));
                        Print("Ribbon buttons", string.Join(Environment.NewLine, host.Buttons()
                            .Select(b => $"{(string)b.Attribute("label")}\t{(string)b.Attribute("tag") ?? (string)b.Attribute("id")}")));
                        break;
                    case "--command":
                        var id = Next();
                        host.RunCommand(id);
                        Print(step + " " + id, "done");
                        break;
                    case "--com":
                        string progId = Next(), method = Next();
                        var args = new List<object>();
                        while (HasArgument())
                        {
                            var arg = steps[++i];
                            args.Add(arg.StartsWith("Range(") && arg.EndsWith(")") ? host.Parse(arg.Substring(6, arg.Length - 7)) : MacroValue(host.Parse(arg)));
                        }
                        Print($"{progId}.{method}", Host.Format(host.CallCom(progId, method, args.ToArray())));
                        break;
                    case "--set":
                        var cell = Next();
                        host.SetCell(cell, host.Parse(Next(), false));
                        break;
                    case "--sheet":
                        Print(host.ActiveSheet.Name, string.Join(Environment.NewLine, host.FilledCells()
                            .Select(c => $"{c.Address}\t{Host.Format(c.Value)}" + (c.Formula == null ? "" : $"\t{c.Formula}"))));
                        break;
                    case "--wait":
                        host.Wait(TimeSpan.FromSeconds(HasArgument() ? double.Parse(Next(), System.Globalization.CultureInfo.InvariantCulture) : 5));
                        break;
                    case "--script":
                        Run(host, ReadScript(Next()));
                        break;
                    default:
                        throw new ArgumentException($"Unknown step: {step}\n{Usage}");
                }
            }
        }

        /// <summary>An argument as a macro hands it over: a range's values (Range(...).Value), {{a, b}, {c, d}} as a 1-based two-dimensional array.</summary>
        private static object MacroValue(object value)
        {
            if (value is Range range)
                return range.Value;
            if (!(value is object[] rows) || rows.Length == 0 || !rows.All(r => r is object[]))
                return value;
            var array = (object[,])Array.CreateInstance(typeof(object), new[] { rows.Length, rows.Max(r => ((object[])r).Length) }, new[] { 1, 1 });
            for (var r = 0; r < rows.Length; r++)
                for (var c = 0; c < ((object[])rows[r]).Length; c++)
                    array[r + 1, c + 1] = ((object[])rows[r])[c];
            return array;
        }

        /// <summary>The steps of a script file: a line starting with "=" is one formula, other lines split at spaces outside quotes.</summary>
        public static IList<string> ReadScript(string file)
            => File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .SelectMany(l => l.StartsWith("=") ? new[] { l } : Regex.Matches(l, @"(""[^""]*"")+|[^\s""]+").Cast<Match>().Select(m => m.Value))
                .ToList();

        private static void Print(string title, string text) => Console.WriteLine($"> {title}{Environment.NewLine}{text}");
    }
}
