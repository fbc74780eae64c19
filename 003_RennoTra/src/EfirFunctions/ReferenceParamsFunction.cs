/*
 * Exposes the ReferenceParams worksheet function, which loads a global instrument's reference data
 * by ID and outputs it as a column, a row or a returned array. PrepareCall validates the arguments
 * and the provider builds the request. An empty ID clears the previous output and returns an empty
 * string. Otherwise the table is fetched inside ReturnCall. Array mode returns the data directly;
 * the other modes check for overlap and write rows to the sheet.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using Common.TableExtensions;
using RennoTra;

namespace RennoTra.EfirFunctions
{
    class ReferenceParamsFunction : BaseTableFunction
    {
        private readonly IReferenceParamsProvider _referenceParamsProvider;

        public ReferenceParamsFunction(FunctionRequirements requirements, IReferenceParamsProvider referenceParamsProvider, IOperationsFactory factory)
            : base(requirements, factory)
        {
            _referenceParamsProvider = referenceParamsProvider;
        }

        [ExcelFunction(Description = "Загружает справочные данные глобального инструмента", Category = "BRIDAZO Functions", IsVolatile = false)]
        public object ReferenceParams([ExcelArgument(Name = "Id", Description = "ISIN или RegNum инструмента", AllowReference = false)] [DefaultValue((string)null)] string id,
            [ExcelArgument(Name = "Fields", Description = "Список возвращаемых колонок, именуемых по Codename из функции MainReferenceFields")] object fields,
            [ExcelArgument(Name = "Display Mode", Description = "(необязательный) Выводить результаты в виде:\n0 - столбца, пусто или 1 - строки (по умолчанию), 2 - массива", AllowReference = true)] [DefaultValue(ReferenceParamsProvider.DisplayMode.Row)] object displayMode)
        {
            var prepared = PrepareCall(MethodBase.GetCurrentMethod(), id
                , fields
                , displayMode);

            if (prepared.HasError)
                return prepared.Error;

            if (!_referenceParamsProvider.TryCreateRequest(prepared, out var request))
                return request == null ? (object)ExcelError.ExcelErrorValue : ErrorReport(request);

            // The ID is checked after the request exists, because clearing needs the request's
            // display mode and field count.
            if (id.IsNone())
            {
                ClearDataArea();
                return string.Empty;
            }

            return ReturnCall(prepared, request, () =>
            {
                var table = _referenceParamsProvider.GetData(request);

                if (table == null)
                {
                    ClearDataArea();

                    return ExcelError.ExcelErrorNA;
                }

                // Array mode hands the data back as the formula result, so there is no overlap
                // check and no sheet write.
                if (request.DisplayMode == ReferenceParamsProvider.DisplayMode.Array)
                {
                    return table.GetDataArray();
                }

                // The whole output area anchored at the caller is checked for overlap before
                // writing.
                if (request.IntersectsWith(table.GetEntireRange(request.Caller)))
                    return IntersectionError(prepared);

                return table.RowsToTableOperation(request.Caller, Factory);
            });

            // Clearing is skipped in Array mode because that mode writes nothing to cells through
            // operations; the area size comes from the number of requested fields.
            void ClearDataArea()
            {
                if (request.DisplayMode != ReferenceParamsProvider.DisplayMode.Array)
                    BaseFunctionExt.ClearDataArea(request, Factory, request.Fields.Length);
            }
        }
    }
}
