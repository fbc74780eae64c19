/*
 * Worksheet function that returns a security's residual face value on a date, as a percentage or
 * in face-value currency. Arguments are parsed and typed by PrepareParsedCall. The id is checked
 * before a ResidualFaceValueRequest is built, and the info API call is awaited on the thread pool
 * and read synchronously inside the ReturnCall lambda.
 */
using Common;

using DataHubAdapter;

using Efir.DataHub.Models.Requests.V2.Info;

using RennoTra.Caches;
using RennoTra.Providers;

using ExcelDna.Integration;

using System;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
    class EfirResidualFaceValueFunction : BaseFunction
    {
        private readonly IInfoApi _api;
        private readonly IFinToolCache _finToolCache;

        public EfirResidualFaceValueFunction(FunctionRequirements requirements, IInfoApi api, IFinToolCache finToolCache) : base(requirements)
        {
            _api = api;
            _finToolCache = finToolCache;
        }

        [ExcelFunction(Description = "Остаточный номинал", Category = "EFIR Functions", IsVolatile = false)]
        public object EfirResidualFaceValue(
            [RennoTraArgument(Type = typeof(DateTime), Name = "Date", Description = "Дата расчета")] object date,
            [RennoTraArgument(Type = typeof(string), Name = "Id", Description = "Код инструмента (ID_ISS, ISIN, TradeCode, EfirCode или RegCode)")] object id,
            [RennoTraArgument(Default = false, Name = "Is Close Register", Description = "(необязательный) Учитывать ли даты закрытия реестра, по умолчанию ЛОЖЬ - не учитывать")] object isCloseRegister,
            [RennoTraArgument(Default = false, Name = "Is Percent", Description = "(необязательный) Возвращать ли величину остаточного номинала в процентах (по умолчанию) или в валюте номинала")] object isPercent)
        {
            var prepared = PrepareParsedCall(MethodInfo.GetCurrentMethod(), date, id, isCloseRegister, isPercent);
            if (prepared.HasError)
                return ErrorReport(prepared, (string)null);

            var idArgVal = prepared.ArgValue<string>(nameof(id));
            // An id that parses as a long passes without a cache lookup. Any other id must be
            // found in the fin-tool cache, or the call returns a warning-style invalid-id result.
            if (!long.TryParse(idArgVal, out _) && !_finToolCache.TryFindItem(idArgVal, out _))
                return InvalidInstrumentIdErrorAsWarning(prepared, idArgVal, "Id");

            var request = new ResidualFaceValueRequest()
            {
                id = idArgVal,
                date = prepared.ArgValue<DateTime>(nameof(date)),
                isCloseRegister = prepared.ArgValue<bool>(nameof(isCloseRegister)),
                isPercent = prepared.ArgValue<bool>(nameof(isPercent)),
            };

            return ReturnCall(prepared, () =>
            {
                // Same thread-pool pattern as a blocking read, so the await does not resume on the
                // caller's context.
                var residualFaceValue = Task.Run(async () => {
                    return (await _api.ResidualFaceValueAsync(request)).Value;
                }).Result;

                // A null response or any error text gives an error message naming the id.
                if (residualFaceValue is null || !residualFaceValue.Error.IsNone())
                    return GenericError(prepared, $"Ошибка получения остаточного номинала для '{request.id}': {residualFaceValue?.Error}");

                // No face value gives an empty string, which leaves the cell blank.
                if (!residualFaceValue.FaceValue.HasValue)
                    return string.Empty;

                return residualFaceValue.FaceValue.Value;
            });
        }
    }
}
