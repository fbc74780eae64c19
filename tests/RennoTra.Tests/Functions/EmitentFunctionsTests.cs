/*
 * Checks the emitent functions: reading a field of a company's IFRS report as of a date, counting
 * the companies that hold a role in an issue, and writing the organizers of roles onto the sheet.
 * The constructor writes the shared companies and instruments, two roles and three organizer
 * records of instrument 6501, and the calls are made from cell C4.
 */
using System;
using System.Collections.Generic;
using ExcelDna.Integration;
using Xunit;

namespace RennoTra.Tests.Functions
{
    /// <summary>The emitent worksheet functions: IFRS values and the organizers of an issue.</summary>
    [Collection(AddinFixture.Collection)]
    public class EmitentFunctionsTests
    {
        private readonly AddinFixture _addin;

        public EmitentFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            RatingRecords.Write(addin);
            addin.WriteRecords("Info/ListOrgRoles", false,
                new { id = 47, code = "ISSUER", shortname_rus = "Эмитент", sort_order = 1 },
                new { id = 8, code = "GUARANTOR", shortname_rus = "Гарант", sort_order = 2 });
            // 6501 has one issuer and two guarantors, 6402 and 6401, so company 6401 holds two
            // roles.
            addin.WriteRecords("Info/Organizers", false,
                new { fintoolid = 6501, id_org_role = 47, fininstid = 6401 },
                new { fintoolid = 6501, id_org_role = 8, fininstid = 6402 },
                new { fintoolid = 6501, id_org_role = 8, fininstid = 6401 });
            addin.NewSheet("C4");
        }

        [Fact]
        public void EfirMsfoReportValueReadsTheLastReportUpToTheDate()
        {
            _addin.WriteRecords("Emitent/MSFOReportList", false,
                new { fininstId = 6401, period_date = "2023-12-31", period_name = "2023" },
                new { fininstId = 6401, period_date = "2024-06-30", period_name = "2024 H1" });
            _addin.WriteRecords("Emitent/MSFOReport", false,
                new { fininstId = 6401, balanceDate = "2023-12-31", source_link = "http://r/2023" },
                new { fininstId = 6401, balanceDate = "2024-06-30", source_link = "http://r/2024" });

            // A date between the two reports reads the earlier one, and a date equal to the later
            // report's date reads that one. A date before both has no report and gives #VALUE!.
            // The company code may be given as text or as a number.
            Assert.Equal("http://r/2023", _addin.Call("EfirMsfoReportValue", "6401", "source_link", new DateTime(2024, 3, 1)));
            Assert.Equal("http://r/2024", _addin.Call("EfirMsfoReportValue", 6401.0, "source_link", new DateTime(2024, 6, 30)));
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("EfirMsfoReportValue", "6401", "source_link", new DateTime(2023, 6, 30)));
        }

        [Fact]
        public void RoleNumCountsTheIssuesCompaniesInTheRole()
        {
            // A role may be given by its id, as "8", or by its code, and 8 counts the two
            // guarantors.
            Assert.Equal(2, _addin.Call("RoleNum", RatingRecords.Isin1, "8"));
            Assert.Equal(1, _addin.Call("RoleNum", RatingRecords.Isin1, "ISSUER"));
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("RoleNum", RatingRecords.Isin1, "NO-ROLE"));
        }

        [Fact]
        public void IssueOrgAndRolesWritesTheOrganizersOfTheRoles()
        {
            // All roles: each organizer of each role in the roles' order.
            Assert.Equal("Банк1", _addin.Call("IssueOrgAndRoles", RatingRecords.Isin1, "*"));
            // The calling cell holds the first organizer, Банк1 as issuer, and the two guarantors,
            // Газ1 then Банк1, follow down column C.
            Assert.Equal("Газ1/Банк1", RatingRecords.Cells(_addin, 5, 6, "C"));
            // A named role gives its first organizer, with the chosen fields.
            _addin.NewSheet("C4");
            // The first guarantor is 6402, and with one organizer the fields run down the column:
            // its short name in C4 and its INN in C5.
            Assert.Equal("Газ1", _addin.Call("IssueOrgAndRoles", RatingRecords.Isin1, "GUARANTOR", null, null, null, new object[] { "shortname_rus", "inn" }));
            Assert.Equal("7736050003", _addin.Sheet()["C5"]);
        }

        /// <summary>
        /// Each row holds the function, its arguments and a part of the message the add-in logs.
        /// </summary>
        public static IEnumerable<object[]> ArgumentErrors => new[]
        {
            new object[] { "EfirMsfoReportValue", new object[] { "6499", "source_link" }, "Компания с кодом 6499" },
            new object[] { "EfirMsfoReportValue", new object[] { "6401", "no_such_field" }, "\"Financial result\": no_such_field" },
            new object[] { "RoleNum", new object[] { "XX0000000000", "8" }, "Инструмент с кодом \"XX0000000000\" не найден" },
            new object[] { "IssueOrgAndRoles", new object[] { RatingRecords.Isin1, "NO-ROLE" }, "Ни одна роль не распознана" },
            new object[] { "IssueOrgAndRoles", new object[] { RatingRecords.Isin1, "*", null, null, null, "no_such_field" }, "no_such_field" },
        };

        [Theory]
        [MemberData(nameof(ArgumentErrors))]
        public void AWrongArgumentGivesValueError(string function, object[] args, string message)
        {
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call(function, args));
            Assert.Contains(message, RatingRecords.LastError());
        }
    }
}
