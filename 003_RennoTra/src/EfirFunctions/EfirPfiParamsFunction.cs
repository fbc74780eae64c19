/*
 * Exposes an Excel worksheet function that returns one field of the derivative-instrument
 * parameters for an instrument and date. PrepareParsedCall converts the raw arguments into the
 * types declared on the argument attributes and supplies them to the asynchronous lambda, with
 * priceType defaulting to "Market". Inside the lambda the identifier is first checked with a
 * validator built from the MOEX provider. Only a found instrument is sent to the risk API. The
 * named property of the response is then returned, and a null value is turned into an empty
 * string.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Caches;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    // ReSharper disable once UnusedType.Global
    /// <summary>
    /// Excel-функция "EfirPfiParams" - возвращает параметры производных финансовых инструментов.
    /// </summary>
    // ReSharper disable once UnusedType.Global
    internal class EfirPfiParamsFunction : BaseFunction
    {
        /// <summary>
        /// API client that returns derivative parameters; it is set once in the constructor.
        /// </summary>
        private readonly IRiskApi _riskApi;
        /// <summary>
        /// Used only to build the validator that confirms the instrument exists before the API is
        /// queried.
        /// </summary>
        private readonly IMoexProvider _moexProvider;

        public EfirPfiParamsFunction(FunctionRequirements requirements, IRiskApi api, IMoexProvider moexProvider)
            : base(requirements)
        {
            _riskApi = api;
            _moexProvider = moexProvider;
        }

        /// <summary>
        /// Метод вызывается из Excel при выполнении формулы
        /// </summary>
        /// <param name="isin">ISIN инструмента</param>
        /// <param name="calculationDate">Дата, на которую вычисляется рыночный риск</param>
        /// <param name="field">Наименование поля, значение которого нужно вернуть</param>
        /// <param name="priceType">Тип цены для активов МБ (Market/Bid/Ask/Close/Rate)</param>
        [ExcelFunction(
            Description = "Параметры производных финансовых инструментов",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        // ReSharper disable once UnusedMember.Global
        public object EfirPfiParams(
            [RennoTraArgument(Type = typeof(string), Name = "Isin", Description = "ISIN инструмента")] string isin,
            [RennoTraArgument(Type = typeof(DateTime), Name = "Calculation Date", Description = "Дата, на которую вычисляется рыночный риск")] object calculationDate,
            [RennoTraArgument(Type = typeof(string), Name = "Field", Description = "Наименование поля, значение которого нужно вернуть")] [AcceptableModel(typeof(PfiParamsResponse))] object field,
            [RennoTraArgument(Name = "Price Type", Description = "(необязательный) Тип цены для активов МБ (по умолчанию Market)", Default = "Market")] object priceType)
        {
            // ReSharper disable once ArgumentsStyleNamedExpression
            var callInfo = PrepareParsedCall(MethodBase.GetCurrentMethod(), new[] { isin, calculationDate, field, priceType });
            // Errors from argument parsing are passed through ErrorReport rather than being
            // returned directly.
            if (callInfo.HasError)
            {
                return ErrorReport(callInfo);
            }
            
            // The lambda parameters receive the parsed values of the four arguments in declaration
            // order: identifier, date, field name and price type.
            return ReturnCallAsync(callInfo,  async (string isinTyped, DateTime dateTyped, string fieldTyped, string priceTypeTyped) =>
            {
                // Проверка наличия инструмента
                var found = PfiValidatorHelper.GetPfiValidator(_moexProvider).ValidateCode(isin);
                // Validation uses the raw isin argument, while the API request below uses the
                // parsed isinTyped. Any outcome other than Found is reported as an invalid
                // identifier shown as a warning.
                if (found.Item1 != FindResult.Found)
                {
                    return InvalidInstrumentIdErrorAsWarning(callInfo, isin, "Isin");
                }

                var result = await _riskApi.PfiParamsAsync(new PfiParamsRequestEx 
                { 
                    isin = isinTyped,
                    date = dateTyped,
                    moexPriceType = priceTypeTyped
                });

                // A response is rejected when the call failed or when its Error is not None, even
                // if other fields were filled in.
                if (result.Fail || !((PfiParamsResponse)result.Value).Error.IsNone())
                {
                    // The message prefers the exception's full message and falls back to the
                    // response's own error text when there is no exception.
                    return GenericError(callInfo, "Ошибка получения параметров производных финансовых инструментов: " +
                                                  (result.Exception?.FullMessage() ?? result.Value.Error));
                }

                // The field name is resolved as a property of the response, which the
                // AcceptableModel attribute ties to PfiParamsResponse; a null property value is
                // shown as an empty cell string.
                return result.Value.GetPropertyValue(fieldTyped) ?? "";
            });
        }
    }
}
