using System;
using System.IO;
using System.Linq;
using ExcelHost;

namespace RennoTra.Tests.Com
{
    /// <summary>Records and readings that the COM class tests share.</summary>
    internal static class ComData
    {
        public const string Isin1 = "RU000ACOM019", Isin2 = "RU000ACOM027", Bond = "RU000ACOM035";
        public static readonly DateTime Date = new DateTime(2024, 1, 10);

        /// <summary>The caches' start records and three bonds in the instruments cache (fintoolid 7701-7703).</summary>
        public static void Seed(AddinFixture addin)
        {
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7701, id_iss = 7801, isincode = Isin1, nickname = "ComBond1", fintooltype = "Облигация", status = "В обращении" },
                new { fintoolid = 7702, id_iss = 7802, isincode = Isin2, nickname = "ComBond2", fintooltype = "Облигация", status = "В обращении" },
                new { fintoolid = 7703, id_iss = 7803, isincode = Bond, nickname = "ComBond3", fintooltype = "Облигация", status = "В обращении",
                    facevalue = 1000, basis = "act/365", couponperyear = 1, couponperiod = 365, coupontype = "Постоянный" });
        }

        /// <summary>Clears a cache as a macro does, once an update that an earlier test started has saved its list.</summary>
        public static void ClearCache(this AddinFixture addin, string cache)
        {
            addin.WaitUntil(() => (int)addin.Host.CallCom("RennoTra.AddinSystem", "GetCacheState", cache) != 1, 10);
            addin.CallCom("RennoTra.AddinSystem", "ClearCache", cache);
        }

        /// <summary>A flat zero-coupon curve of 800 bp on any date: g = 800, y = 100 * (e^0.08 - 1) = 8.3287 at any term.</summary>
        public static void FlatCurve(AddinFixture addin)
        {
            var curve = new { dt = "2024-01-01T00:00:00", beta0val = 800, beta1val = 0, beta2val = 0, tauval = 1,
                g1val = 0, g2val = 0, g3val = 0, g4val = 0, g5val = 0, g6val = 0, g7val = 0, g8val = 0, g9val = 0 };
            addin.WriteRecords("BridaZo/g-curve-ofz", true, curve);
            addin.WriteRecords("Bond/g-curve-ofz", true, curve);
        }

        public static object Com(this AddinFixture addin, object target, string method, params object[] args) =>
            addin.OnExcelThread(() => addin.Host.CallMethod(target, method, args));

        public static object[] Values(this RennoTra.Common.ITableResultRow row, params string[] fields) => fields.Select(f => (object)Text(row.Item(f))).ToArray();

        public static object Create(this AddinFixture addin, string fullName) =>
            addin.OnExcelThread(() => Activator.CreateInstance(addin.Host.AddinAssembly.GetType(fullName, true)));

        /// <summary>Runs steps of the host's command line (--com ...); the values it printed under these columns, rows joined by "/".</summary>
        public static string Steps(this AddinFixture addin, string[] steps, params string[] fields)
        {
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try { addin.OnExcelThread(() => Program.Run(addin.Host, steps)); }
            finally { Console.SetOut(console); }
            var rows = printed.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(l => l.Split('\t')).ToList();
            return string.Join("/", rows.Skip(1).Select(row => string.Join("|", fields.Select(f => row[Array.IndexOf(rows[0], f)]))));
        }

        public static string Text(object value) => Host.Format(value).Replace(Environment.NewLine, "\n");

        /// <summary>The add-in's log of today so far.</summary>
        public static string AddinLog()
        {
            var file = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RennoTraLog")).OrderBy(File.GetLastWriteTime).Last();
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }
    }
}
