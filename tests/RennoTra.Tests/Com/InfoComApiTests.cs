/*
 * Seeds every Info, BridaZo and RuPrice endpoint the reference COM API reads, then checks one
 * method after another against selected columns. Inputs are mostly the INN list cmp and the ISIN
 * list sec. The results show how codes are resolved to ids, how each classificator becomes a
 * column, and which rows are kept by role, date, license or instrument type. The last two calls
 * check the error text for an unknown filter field and for missing codes.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>InfoComApi: reference parameters, classifications, organizers and code checks for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class InfoComApiTests
    {
        /// <summary>
        /// Share is an ISIN seeded in the fintool cache as a share, for the main-issue check
        /// against the bond Isin1.
        /// </summary>
        private const string Api = "RennoTra.InfoComApi", Share = "RU000ACOM076";
        private readonly AddinFixture _addin;

        public InfoComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            // Company 7901 is linked to two instruments, 7701 in role 47 and 7702 in role 5.
            _addin.WriteRecords("Info/OrganizersByFininstId", false, new { fininstid = 7901, fintoolid = 7701, id_org_role = 47, status = "В обращении" },
                new { fininstid = 7901, fintoolid = 7702, id_org_role = 5 });
            _addin.WriteRecords("Info/OrganizersByFintoolId", false, new { fintoolid = 7701, fininstid = 7901, id_org_role = 47 });
            // A nested record: one group holding two classificators, 12 for issuers (I) and 13 for
            // instruments (T).
            _addin.WriteRecords("Info/ClassificationCodes", true, new { groups = new[] { new { id = 1, shortNameRus = "ОКВЭД", fullNameRus = "ОКВЭД 2",
                classificators = new[] { new { id = 12, shortNameRus = "ОКВЭД2", fullNameRus = "ОКВЭД 2", forUseIn = "I" }, new { id = 13, shortNameRus = "CFI", fullNameRus = "CFI", forUseIn = "T" } } } } });
            _addin.WriteRecords("Info/EmitentClassification", false, new { fininstid = 7901, id_code = 12, code = "64.19" });
            _addin.WriteRecords("Info/FintoolClassification", false, new { fintoolid = 7701, id_code = 13, code = "DBFUFR" });
            _addin.WriteRecords("Info/FintoolListing", false, new { fintoolid = 7701, boardid = "TQCB", listing_level = 2, id_iss = 7801 });
            // Two participants with different sample times and license states, for the date filter
            // and the reinsurer check.
            _addin.WriteRecords("Info/ProfParticipants", false, new { fininstid = 7901, typecompanyid = 3, sampletime = "2023-01-01T00:00:00", license = "Лицензия на перестрахование: Действующая" },
                new { fininstid = 7902, typecompanyid = 4, sampletime = "2025-01-01T00:00:00", license = "Лицензия на перестрахование: Отозвана" });
            _addin.WriteRecords("Info/FintoolConvertation", false, new { fintoolid = 7701, id_fintool_alter = 7702, beg_conv_date = "2023-06-01T00:00:00" });
            _addin.WriteRecords("Info/EmissionDocs", true, new { emissionDocs = new[] { new { id_fintool = 7701, fintoolid = 7701, link = "http://doc", caption = "Решение о выпуске" } } });
            // The fintool cache types 7701 as a bond and 7751 as a share; several methods take
            // names and types from here.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false, new { fintoolid = 7701, id_iss = 7801, isincode = Isin1, nickname = "ComBond1", fintooltype = "Облигация" },
                new { fintoolid = 7751, isincode = Share, nickname = "ComShare", fintooltype = "Акция" });
            _addin.WriteRecords("Info/Securities", false, new { fintoolid = 7701 }, new { fintoolid = 7702 });
            _addin.WriteRecords("Info/ListOrgRoles", false, new { id = 47, shortname_rus = "Эмитент" });
            _addin.WriteRecords("Info/Organizers", false, new { fintoolid = 7701, fininstid = 7901, id_org_role = 47 });
            _addin.WriteRecords("Info/Instruments", false, new { id = 7801, Id_iss = 7801, fintoolId = 7701, isin = Isin1, seccode = "COM1", board = "TQCB", trade_site = "MOEX", is_main = true });
            _addin.WriteRecords("RuPrice/Securities", false, new { fintoolid = 7701, isin = Isin1 });
            // Each record holds a nested list of categories instead of flat fields.
            _addin.WriteRecords("Info/emitent-category-value", false, new { fininstid = 7901, inn = Inn1, categories = new[] { new { id_type_category = 2, id_category = 5, is_main = true } } });
            _addin.WriteRecords("Info/fintool-category-value", false, new { fintoolid = 7701, isincode = Isin1, categories = new[] { new { id_type_category = 3, id_category = 6, is_main = true } } });
            _addin.WriteRecords("BridaZo/Metadata", false, new { codename = "fintoolid", description_rus = "ID инструмента", field_group = "IDS", field_subgroup = "Коды" },
                new { codename = "nickname", description_rus = "Краткое наименование", field_group = "MAIN", field_subgroup = "Наименования" });
            // Single-item lists of Inn1 and Isin1, reused by most calls below.
            var cmp = List(Inn1); var sec = List(Isin1);

            // Without roles the issuer's (47) and the like; the other role is left out.
            Assert.Equal($"{Inn1}|7701|47", Rows(_addin.CallCom(Api, "FintoolByRole", cmp), "RequestedCode", "fintoolid", "RoleId"));
            // The reverse lookup: from the ISIN to company 7901 in role 47.
            Assert.Equal($"{Isin1}|7901|47", Rows(_addin.CallCom(Api, "CompanyByRole", sec), "RequestedCode", "fininstid", "RoleId"));
            Assert.Equal("1|12|ОКВЭД2|Эмитенты/1|13|CFI|Инструменты", Rows(_addin.CallCom(Api, "ClassificationCodes"), "GroupId", "ClassificatorId", "ClassificatorName", "ForUseIn"));
            // The row joins the listing record with the nickname from the fintool cache.
            Assert.Equal($"{Isin1}|ComBond1|TQCB|2", Rows(_addin.CallCom(Api, "FintoolListingMulti", sec, Date), "RequestedCode", "nickName", "boardid", "listing_level"));
            // A column a classificator, holding the code of the company or instrument.
            Assert.Equal($"{Inn1}|7901|64.19|", Rows(_addin.CallCom(Api, "GetEmitentClassificationCodes", cmp), "RequestedCode", "fininstid", "id_code_12", "id_code_13"));
            // Only classificator 12 is asked for, over a period bounded by Date at both ends.
            Assert.Equal($"{Inn1}|64.19", Rows(_addin.CallCom(Api, "GetEmitentClassificationCodesByPeriod", cmp, List(12), Date, Date), "RequestedCode", "id_code_12"));
            // The instrument row has both classificator columns, empty for 12, which has no code
            // for 7701.
            Assert.Equal($"{Isin1}|7701||DBFUFR", Rows(_addin.CallCom(Api, "GetFintoolClassificationCodes", sec), "RequestedCode", "fintoolid", "id_code_12", "id_code_13"));
            Assert.Equal($"{Isin1}|DBFUFR", Rows(_addin.CallCom(Api, "GetFintoolClassificationCodesByPeriod", sec, List(13), Date, Date), "RequestedCode", "id_code_13"));
            // Participants known by the date.
            Assert.Equal("7901|3", Rows(_addin.CallCom(Api, "GetProfParticipants", Date), "fininstid", "typecompanyid"));
            // A found code reports how it was matched (ISINCODE here, INN for companies) and TRUE.
            Assert.Equal($"7701|{Isin1}|ISINCODE|TRUE", Rows(_addin.CallCom(Api, "CheckInstrumentIds", List(Isin1)), "FintoolId", "Id", "FoundType", "Found"));
            Assert.Equal($"7901|{Inn1}|INN|TRUE", Rows(_addin.CallCom(Api, "CheckCompanyIds", cmp), "FininstId", "Id", "FoundType", "Found"));
            Assert.Equal($"{Inn1}|7901|Компания1", Rows(_addin.CallCom(Api, "GetCompaniesReferenceParams", cmp), "RequestedCode", "fininstid", "shortname_rus"));
            Assert.Equal($"{Isin1}|7701|ComBond1", Rows(_addin.CallCom(Api, "GetInstrumentReferenceParams", sec), "RequestedCode", "fintoolid", "nickname"));
            // The filter is text made of a field, an operator and a value.
            Assert.Equal("ComBond1", Rows(_addin.CallCom(Api, "GetInstrumentReferenceParamsByFilter", "fintoolid Equal 7701"), "nickname"));
            // A reinsurer holds an active reinsurance license.
            Assert.Equal((true, false), (_addin.CallCom(Api, "IsReinsurerCode", Inn1, Date), _addin.CallCom(Api, "IsReinsurerCode", Inn2, Date)));
            // The alternate instrument 7702 appears under its ISIN, Isin2, and the date loses its
            // time.
            Assert.Equal($"{Isin1}|{Isin2}|2023-06-01", Rows(_addin.CallCom(Api, "GetFintoolConvertation", sec), "code", "code_alter", "beg_conv_date"));
            // Share is valid with its fintoolid; Isin1 is typed Облигация, so its row is invalid,
            // has no fintoolid and carries the error text.
            Assert.Equal($"{Share}|7751|TRUE|/{Isin1}||FALSE|Инструмент не является акцией",
                Rows(_addin.CallCom(Api, "GetMainIssues", List(Share, Isin1)), "RequestedCode", "fintoolid", "IsValid", "RequestedCodeError"));
            Assert.Equal($"{Isin1}|7701|http://doc", Rows(_addin.CallCom(Api, "GetEmissionDocs", sec), "RequestedCode", "fintoolid", "link"));
            Assert.Equal("7701/7702", Rows(_addin.CallCom(Api, "GetSecurities"), "fintoolid"));
            // Instruments are found from the company's INN.
            Assert.Equal($"7701|{Isin1}", Rows(_addin.CallCom(Api, "GetInstrumentsByCompany", Inn1), "FinToolID", "ISINCode"));
            // is_main comes back as the text да here, not TRUE as in other results.
            Assert.Equal($"{Isin1}|7801|COM1|TQCB|да", Rows(_addin.CallCom(Api, "GetTradingInstruments", sec), "RequestedCode", "id", "seccode", "board", "main"));
            // The ISIN found among the RuPrice securities is marked as a RuPrice instrument.
            Assert.Equal($"7701|{Isin1}|TRUE|Инструмент RuPrice", Rows(_addin.CallCom(Api, "CheckRuPriceIds", sec, Date), "FintoolId", "Id", "Found", "Comment"));
            // No record lists SiH4, so it is reported as not found, with a comment.
            Assert.Equal("SiH4|FALSE|Не найден в категории", Rows(_addin.CallCom(Api, "CheckDerivativeIds", List("SiH4")), "Id", "Found", "Comment"));
            // The nested categories are unpacked into columns of the company's row.
            Assert.Equal($"{Inn1}|7901|2|5|TRUE", Rows(_addin.CallCom(Api, "GetEmitentsCategories", cmp), "RequestedCode", "fininstid", "id_type_category", "id_category", "is_main"));
            Assert.Equal($"{Isin1}|7701|3|6", Rows(_addin.CallCom(Api, "GetFintoolsCategories", sec), "RequestedCode", "fintoolid", "id_type_category", "id_category"));
            // Role 47 gets its name from ListOrgRoles.
            Assert.Equal($"{Isin1}|Эмитент|7901", Rows(_addin.CallCom(Api, "GetIssueOrgAndRoles", sec), "RequestedCode", "RoleName", "fininstid"));

            // An unknown field in the filter is reported by name.
            Assert.Contains("некорректные поля: nofield", Error(_addin.CallCom(Api, "GetInstrumentReferenceParamsByFilter", "nofield Equal 1")));
            // Called with no codes at all.
            Assert.Contains("Не указаны коды инструментов", Error(_addin.CallCom(Api, "GetEmissionDocs")));
        }
    }
}
