/*
 * Provides an Excel worksheet function that writes a table of companies from the companies cache,
 * starting at the calling cell. It checks the requested field codes against the descriptors from
 * the universal fields provider, or uses a fixed default list when none are given. FindCompanies
 * then picks all companies or only the ones matching the parsed codes. Each row is cloned so the
 * Russian name can be replaced, and the rows are sorted. A TableDefinition is built from the rows
 * and checked for overlap with the caller. Formats and rows are then written in one macro batch.
 */
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System;

namespace RennoTra.EfirFunctions
{
    class EfirCompaniesFunction : BaseTableFunction
    {
        private readonly ICompaniesCache _companiesCache;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        /// <summary>
        /// Field codes used when the Fields argument yields none. They are not checked against the
        /// provider, so a code it lacks gives a column whose field, format and caption are null.
        /// </summary>
        private static readonly string[] _defaultFields = new[] {
            "FULLNAME_RUS",
            "CODE",
            "OKPO",
            "OGRN",
            "INN",
            "FININSTID",
            "SECTOR",
            "COUNTRY_OKSM",
            "COUNTRY_NAME_RUS",
            "COUNTRY_NAME_ENG",
            "REGION_NAME",
            "LEI_CODE",
            "SWIFT",
            "COMPANY_TYPE_SHORT_NAME"
        };

        public EfirCompaniesFunction(FunctionRequirements requirements, ICompaniesCache companiesCache
            , IUniversalFieldsProvider fieldsProvider, IOperationsFactory factory) : base(requirements, factory)
        {
            _companiesCache = companiesCache;
            _fieldsProvider = fieldsProvider;
        }

        [ExcelFunction(Description = "Загружает список компаний EFIR", Category = "EFIR Functions", IsVolatile = false)]
        public object EfirCompanies(
            [ExcelArgument(Name = "Fields", Description = "(Необязательный) Список полей - см. функцию-справочник RefCompanyFields", AllowReference = true), DefaultValue((string)null)] object fields,
            [ExcelArgument(Name = "Company Code", Description = "(Необязательный) Код компании (ИНН, ОГРН, ОКПО, FININSTID, LEI_CODE)", AllowReference = true), DefaultValue((string)null)] object code,
            [ExcelArgument(Name = "Is Show Header", Description = "(Необязательный) Показывать ли заголовок таблицы"), DefaultValue(true)] object showHeader)
        {
            var prepared = PrepareCall(MethodInfo.GetCurrentMethod(), fields, code, showHeader);
            if (prepared.HasError)
                return prepared.Error;
            if (!prepared.TryCreateRequest(out CompaniesRequest request))
                return ErrorReport(request);

            // Descriptor list used twice: to validate requested codes by Code and to build the
            // columns by HasName.
            var companyFields = _fieldsProvider.GetFields<EmitentsCacheFieldsEx>();
            if (!request.Fields.HasAny())
                request.Fields = _defaultFields;
            else
            {
                var dbColumns = companyFields.Select(c => c.Code);
                // Any requested code not among the descriptor codes stops the call, and the error
                // lists the valid codes.
                var missingFields = request.Fields.NotIn(dbColumns);
                if (missingFields.Any())
                    return InvalidArgumentError(prepared, "Fields", missingFields, dbColumns);
            }

            return ReturnCall(prepared, request, () =>
            {
                // Null means a code lookup failed and becomes #VALUE!, which differs from an empty
                // result handled below.
                var companies = FindCompanies(request.Code);
                if (companies == null)
                    return ExcelError.ExcelErrorValue;

                // Rows are shallow clones, so setting fullname_rus changes only the copy and not
                // the cached object. The NRD name wins when present. The sort puts rows whose name
                // IsNone last, since false orders before true, then sorts by name, then by code.
                var companiesWithReplacedNames = companies
                    .Select(row => {
                        var newRow = row.CreateShallowClone();
                        newRow.fullname_rus = newRow.fullname_rus_nrd ?? newRow.fullname_rus;
                        return newRow;
                    })
                    .OrderBy(c => c.fullname_rus.IsNone())
                    .ThenBy(c => c.fullname_rus)
                    .ThenBy(c => c.code)
                    .ToList();

                // Reached when the search returns no rows, including an empty cache with no code
                // given; the message then shows an empty code.
                if (!companiesWithReplacedNames.Any())
                    return GenericError(prepared, $"Компания с кодом {request.Code} не найдена");

                // Columns follow the order of request.Fields. A code with no matching descriptor
                // gives a null entry.
                var columns = request.Fields
                    .Select(f => companyFields.FirstOrDefault(cf => cf.HasName(f)))
                    .ToList();
                var tableDefinition = new TableDefinition<EmitentsCacheFieldsEx>(companiesWithReplacedNames)
                {
                    Fields = columns.Select(f => f?.DbColumn),
                    Formats = columns.Select(f => f?.NumberFormat),
                    Captions = columns.Select(f => f?.NameRus ?? f?.Code),
                    ShowHeader = request.ShowHeader ? ShowHeader.Yes : ShowHeader.No
                };
                // The full range is computed from the caller and the row count. The call refuses
                // to write if request.IntersectsWith reports an overlap.
                if (request.IntersectsWith(tableDefinition.GetEntireRange(request.Caller)))
                    return IntersectionError(prepared);

                var operation = Factory.RowsToTableOperation(request.Caller, tableDefinition);
                operation.ValueProperty = ValuePropertyUsage.Yes;
                // Formats come before the rows in the batch, and both run as one macro operation.
                new IExcelOperation[] {
                    Factory.ApplyFormatsOperation(request.Caller, tableDefinition),
                    operation,
                }.PerformOperationsAsMacro();

                // The calling cell shows the table's first value, with "" passed to GetFirstValue.
                return tableDefinition.GetFirstValue("");
            });
        }

        /// <summary>
        /// Codes are parsed into TypedId values. With none, every cached company is returned;
        /// otherwise the found values are returned, or null when TryFindItems fails.
        /// </summary>
        private IEnumerable<EmitentsCacheFieldsEx> FindCompanies(string code)
        {
            var ids = BaseParamsParser.Parse<TypedId[]>(code, null);
            if (!ids.HasAny())
                return _companiesCache.GetAll();

            return _companiesCache.TryFindItems(ids, out var found) ? found.Item1.Values : null;
        }

        class CompaniesRequest : ExcelInvokeParams
        {
            public string[] Fields { get; set; }
            public string Code { get; set; }
            public bool ShowHeader { get; set; }
        }
    }
}
