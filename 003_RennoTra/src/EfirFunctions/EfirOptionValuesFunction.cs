/*
 * Exposes an array-returning Excel worksheet function that loads the requested fields of one
 * option for one date. The call is prepared, turned into a typed request with Id, Date and a list
 * of field names, and the names are checked against the properties of OptionValuesFields. The risk
 * API is then queried asynchronously through ReturnCallAsync. The values come back in the order
 * the fields were requested, and the array is extended to the caller's range.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Common;
using Common.RowExtensions;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Helpers;
using RennoTra.Models;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    // ReSharper disable once UnusedType.Global
    internal class EfirOptionValuesFunction : BaseArrayFunction
    {
        /// <summary>
        /// API client queried for option values; it is assigned only in the constructor.
        /// </summary>
        private readonly IRiskApi _riskApi;

        public EfirOptionValuesFunction(FunctionRequirements requirements, IRiskApi riskApi) 
            : base(requirements)
        {
            _riskApi = riskApi;
        }

        /// <summary>
        /// Метод, вызываемый из Excel при выполнении формулы.
        /// </summary>
        /// <param name="id">Идентификатор опциона</param>
        /// <param name="date">Строка или ячейка в формате: DD.MM.YYYY</param>
        /// <param name="fields">Список полей - строка или диапазон ячеек.</param>
        [ExcelFunction(Description = "Загружает из EFIR данные по одному опциону на определённую дату",
                Category = "EFIR Functions",
                IsVolatile = false)]
        // ReSharper disable once UnusedMember.Global
        public object EfirOptionValues(
            [ExcelArgument(Name = "Id", Description = "Идентификатор опциона")] string id, 
            [ExcelArgument(Name = "Date", Description = "Строка или ячейка в формате: DD.MM.YYYY")] object date, 
            [ExcelArgument(Name = "Fields", Description = "Список полей - строка или диапазон ячеек.")] object fields)
        {
            var method = MethodBase.GetCurrentMethod();

            // Any error in the three raw arguments is returned to the cell unchanged.
            CallInfo callInfo = PrepareCall(method, id, date, fields);
            if (callInfo.HasError)
            {
                return callInfo.Error;
            }

            // Builds the typed request from the call arguments. Fields becomes a string array, and
            // Date is non-nullable here, so no date defaulting happens later.
            if (!BaseParamsParser.TryCreateRequest(callInfo, out EfirOptionValuesRequest request, false))
            {
                return ErrorReport(request);
            }

            // The allowed field names are the exact property names of OptionValuesFields. Any
            // requested name not among them, such as one misspelled name in a range of three,
            // appears in the set returned by NotIn, and the error lists it together with the valid
            // names.
            var modelFieldNames = typeof(Efir.DataHub.Models.Models.Risk.OptionValuesFields).GetExactPropertyNames();
            var _ = request.Fields.NotIn(modelFieldNames);
            if (_.Any())
            {
                return InvalidArgumentError(callInfo, "Fields", _, modelFieldNames);
            }

            // The request is sent with only the option id and date, and field selection happens
            // locally on the response.
            return ReturnCallAsync(callInfo, async () =>
            {
                var result = await _riskApi.OptionValuesAsync(new OptionValuesRequestEx
                {
                    id = request.Id,
                    date = request.Date,
                });

                // Both a failed query and an empty value give the same "no data" message, with the
                // date formatted as dd.MM.yyyy.
                if (result.Fail || result.Value == null)
                {
                    return GenericError(callInfo, $"Нет данных по опциону '{id}' на дату '{request.Date:dd.MM.yyyy}'");
                }

                // GetValuesArray picks values in the order of request.Fields, and
                // ExtendArrayToRange then adapts the array to the range described by callInfo.
                return result.Value.GetValuesArray(request.Fields).ToArray().ExtendArrayToRange(callInfo);
            });
        }

        /// <summary>
        /// Класс, моделирующий запрос к серверу.
        /// Имена свойств класса совпадают с именами аргументов вызова запроса.
        /// </summary>
        private class EfirOptionValuesRequest : ExcelInvokeParams
        {
            // ReSharper disable once UnusedAutoPropertyAccessor.Local
            public string Id { get; set; }

            // ReSharper disable once UnusedAutoPropertyAccessor.Local
            public DateTime Date { get; set; }

            // ReSharper disable once UnusedAutoPropertyAccessor.Local
            // ReSharper disable once CollectionNeverUpdated.Local
            public string[] Fields { get; set; }
        }
    }
}
