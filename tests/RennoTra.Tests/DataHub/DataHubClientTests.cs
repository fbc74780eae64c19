/*
 * Resolves the add-in's DataHub API interfaces from EfirContainer, or calls an exported function,
 * and runs them against records or files the test writes into the fixture's server. The checks
 * cover record filtering across more than one page, picking a currency rate by pair and date,
 * separate filter queries, and two simultaneous downloads of one file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Models;
using Xunit;

namespace RennoTra.Tests.DataHub
{
    /// <summary>The add-in's DataHub client, as the jobs use it, against records the test writes.</summary>
    [Collection(AddinFixture.Collection)]
    public class DataHubClientTests
    {
        private readonly AddinFixture _addin;

        public DataHubClientTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public async Task RecordsComeBackMatchedFilteredAndPaged()
        {
            // More matching records than one page of AllPagesFetcher (5000).
            var records = Enumerable.Range(1, 16000).Select(i => new { fintoolid = i, types = i % 2 + 1, shortNameRus = (i % 3 == 0 ? "Bond " : "Share ") + i }).ToArray();
            // Even ids get types 1 and odd ids types 2, and every multiple of 3 is named "Bond".
            _addin.WriteRecords("Dfa/common-data", false, records);
            var filter = new[]
            {
                new FilterItem { FieldName = nameof(DfaCommonDataFields.Fintoolid), Condition = FilterConditions.GreaterOrEqual, Values = new[] { "100" } },
                new FilterItem { FieldName = nameof(DfaCommonDataFields.ShortNameRus), Condition = FilterConditions.NotStartsWith, Values = new[] { "bond" } },
            }.CreateAndFilter<DfaCommonDataFields>();

            // Requests type 1, so only even ids qualify.
            var result = await EfirContainer.Resolve<IDfaApi>().CommonDataAsync(new[] { 1 }, filter);

            // The expected ids are the even ids from 100 to 16000 that are not multiples of 6:
            // 7951 minus 2650, which is 5301 records.
            var expected = records.Where(r => r.types == 1 && r.fintoolid >= 100 && !r.shortNameRus.StartsWith("Bond")).Select(r => (long)r.fintoolid).ToList();
            Assert.Null(result.Exception);
            Assert.True(expected.Count > 5000);
            // Sorted before comparing, so the order in which pages arrive does not matter.
            Assert.Equal(expected, result.Value.Select(v => v.Fintoolid).OrderBy(id => id));
        }

        [Fact]
        public void CurrencyRateIsTheMatchingRecordsRate()
        {
            _addin.WriteRecords("Archive/CurrencyRate", true,
                new { from = "GBP", to = "RUB", date = "2023-05-04", rate = 99.5 },
                new { from = "GBP", to = "RUB", date = "2023-05-05", rate = 100.25 },
                new { from = "CHF", to = "RUB", date = "2023-05-05", rate = 88.1 });

            // Only the second record matches both GBP to RUB and 5 May; the CHF record has the
            // same date and the earlier GBP record the same pair.
            Assert.Equal(100.25, Convert.ToDouble(_addin.Call("EfirCurrencyRate", "GBP", "RUB", new DateTime(2023, 5, 5))));
        }

        [Fact]
        public async Task LitersOfEachFilterAreItsOwn()
        {
            _addin.WriteRecords("Dictionary/LiterList", false,
                new { id = 31, id_litertype = 3, litera = "P", shortname_rus = "Оферта" },
                new { id = 33, id_litertype = 4, litera = "M", shortname_rus = "Погашение" });
            var api = EfirContainer.Resolve<IDictionaryApi>();

            // Each filter returns only its own liter, so neither result carries over into the
            // other.
            Assert.Equal(new int?[] { 31 }, (await api.LiterListAsync("id_litertype in (3)")).Value.Select(v => v.id));
            Assert.Equal(new int?[] { 33 }, (await api.LiterListAsync("id_litertype in (4)")).Value.Select(v => v.id));
        }

        [Fact]
        public async Task TwoDownloadsOfOneFileAtOnceBothReadIt()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_addin.Server.DataFolder, "updates")).FullName;
            File.WriteAllText(Path.Combine(folder, "twice.txt"), "template");
            var api = EfirContainer.Resolve<ISystemApi>();
            var uri = new Uri(_addin.Server.Address + "updates/twice.txt");

            // Both downloads of the same address start before either finishes, and each reply's
            // stream is then read on its own.
            var replies = await Task.WhenAll(api.DownloadAsync(uri), api.DownloadAsync(uri));

            foreach (var reply in replies)
                using (var reader = new StreamReader(reply.Value))
                    Assert.Equal("template", reader.ReadToEnd());
        }
    }
}
