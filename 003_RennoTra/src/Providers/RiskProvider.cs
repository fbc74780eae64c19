/*
 * Turns spreadsheet calls into risk and info API requests and turns the answers into row or matrix
 * arrays: VaR values, VaR matrices, liquidity adjustments and risk availability. The synchronous
 * entry points block on the async calls through Task.Run(...).Result. Depending on the method, an
 * error is set on the CallInfo or request, written to the log, or thrown. The fintool cache maps
 * caller ids to the ids the APIs expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Common;
using Common.RowExtensions;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using BridaZo.Common.RateForRiskGroup;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace RennoTra.Providers
{
    public class RiskProvider : IRiskProvider
    {
        /// <summary>
        /// Default confidence level, VaR horizon and currency-risk flag, exposed as public
        /// constants.
        /// </summary>
        public const Double DefaultAlpha = 0.99;
        public const Int32 DefaultTVar = 10;
        public const Boolean DefaultCurRisk = false;

        /// <summary>
        /// Every property name of VarDataResponseExt except ERROR. It serves both as the default
        /// request fields and as the allowed set. The Where is deferred, so the filter reruns on
        /// each enumeration.
        /// </summary>
        private static readonly IEnumerable<String> _acceptableFields = typeof(VarDataResponseExt)
            .GetPropertyNames()
            .Where(p => p != "ERROR");

        private readonly IAddInLogger _log;
        private readonly IRiskApi _riskApi;
        private readonly IInfoApi _infoApi;
        private readonly IFinToolCache _fintoolCache;

        private readonly IInstrumentHasRiskProvider _instrumentHasRiskProvider;

        public RiskProvider(
            IAddInLogger log,
            IRiskApi riskApi,
            IInfoApi infoApi,
            IFinToolCache fintoolCache,
            IInstrumentHasRiskProvider instrumentHasRiskProvider)
        {
            _log = log;
            _riskApi = riskApi;
            _infoApi = infoApi;
            _fintoolCache = fintoolCache;
            _instrumentHasRiskProvider = instrumentHasRiskProvider;
        }

        /// <summary>
        /// Parses the call with BaseParamsParser, then defaults Fields to every acceptable field
        /// when none were given.
        /// </summary>
        public Boolean TryCreateRequest(CallInfo call, out VaRDataRequest request)
        {
            if (!BaseParamsParser.TryCreateRequest(call, out request)) return false;

            request.Fields = request.Fields ?? _acceptableFields.ToArray();

            var wrongFields = request.Fields.NotIn(_acceptableFields);
            // Gives true when all requested fields are valid. Otherwise it records a generic error
            // listing the wrong and allowed fields on the request and returns SetGenericError's
            // result.
            return !wrongFields.Any() || request.SetGenericError(BaseParamsParser.InvalidArgument("Fields", wrongFields, _acceptableFields));
        }

        /// <summary>
        /// Adds IExcelRow to the response type, so its property names give the field list and
        /// GetValuesArray can lay out values by field name.
        /// </summary>
        private class VarDataResponseExt : VarDataResponse, IExcelRow
        {
        }

        /// <summary>
        /// Blocking wrapper that returns null when the arguments fail to parse or the request
        /// fails. Otherwise it returns one value per requested field, in the requested order.
        /// </summary>
        public Object[] GetVaRData(CallInfo call)
        {
            if (!TryCreateRequest(call, out var request)) return null;

            var retval = Task.Run(async () => await GetDataAsync(request)).Result;
            return retval;
        }

        /// <summary>
        /// Unlike GetDataAsync, this sends request.ID as given, without the id_iss lookup, and
        /// throws through ValueOrThrow instead of returning null.
        /// </summary>
        public async Task<VarDataResponse> GetVarDataAsync(VaRDataRequest request) => (await _riskApi.VarDataAsync<VarDataResponse>(ConvertRequest(request, request.ID))).ValueOrThrow();

        /// <summary>
        /// Uses the cached instrument's id_iss when the id is found and id_iss is positive, e.g. a
        /// found id with id_iss 1234 becomes "1234". Otherwise the id goes through unchanged, null
        /// included.
        /// </summary>
        private String GetIdIss(String id)
        {
            if (_fintoolCache.TryFindItem(id, out var fintool) && fintool.id_iss > 0)
                return fintool.id_iss.ToString();
            return id?.ToString();
        }

        private async Task<Object[]> GetDataAsync(VaRDataRequest request)
        {
            var varResult = await _riskApi.VarDataAsync<VarDataResponseExt>(ConvertRequest(request, GetIdIss(request.ID)));
            if (varResult.Unsuccessful(_log))
                return null;

            // A successful response can still carry error text for some indicators; that text is
            // set on the request and no partial values are returned.
            if (!varResult.Value.Error.IsNone())
            {
                request.SetGenericError($"При расчете одного или нескольких показателей VaR & ES по коду {request.ID} произошла ошибка: {varResult.Value.Error}");
                return null;
            }

            var retval = varResult.Value.GetValuesArray(request.Fields);
            return retval;
        }

        /// <summary>
        /// A ModelID of -1 is sent as null, meaning no model is given; Alpha is converted to
        /// decimal and CURrisk to Int32.
        /// </summary>
        private static VarDataRequest ConvertRequest(VaRDataRequest request, String id) => new VarDataRequest
        {
            id = id,
            alpha = Convert.ToDecimal(request.Alpha),
            curRisk = Convert.ToInt32(request.CURrisk),
            date = request.Date,
            modelId = request.ModelID == -1 ? null : (int?)request.ModelID,
            t_var = request.TVar,
            LastKnownData = request.LastKnownData
        };

        /// <summary>
        /// A correlation matrix of a single factor is [[1.0]], so that case skips the service.
        /// Other cases go to the shared overload with no CallInfo, so their errors only reach the
        /// log and null is returned.
        /// </summary>
        public Object[,] GetVaRMatrix(Int64? modelId, DateTime date, MatrixType matrixType, Int32[] riskFactors)
        {
            if (matrixType == MatrixType.Correlation && riskFactors?.Length == 1)
                return new Object[,] { { 1.0 } };
            return GetVaRMatrix(modelId, date, matrixType, riskFactors, null);
        }

        /// <summary>
        /// Reads modelId, date, matrixType and riskFactors from the call by name and passes the
        /// call along, so errors are set on it.
        /// </summary>
        public Object[,] GetVaRMatrix(CallInfo callInfo)
        {
            return GetVaRMatrix(
                callInfo.ArgValue<Int64?>("modelId"),
                callInfo.ArgValue<DateTime>("date"),
                callInfo.ArgValue<MatrixType>("matrixType"),
                callInfo.ArgValue<Int32[]>("riskFactors"),
                callInfo);
        }

        private Object[,] GetVaRMatrix(Int64? modelId, DateTime date, MatrixType matrixType, Int32[] riskFactors, CallInfo callInfo = null)
        {
            // Sends the message to the call when there is one, else to the log, and yields null as
            // the method result.
            Object[,] ReportError(String msg)
            {
                if (callInfo != null)
                    callInfo.SetError(msg);
                else
                    _log.Error(msg);
                return null;
            }

            // Fetches the whole matrix for the model and date; any factor filter is applied
            // locally afterwards.
            var response = Task.Run(async () => await _riskApi.VarMatrixAsync(new VarMatrixRequest { date = date, modelId = modelId })).Result;
            if (response.Fail)
                return ReportError("Ошибка при получении данных по корреляционной матрице: " + response.Exception.FullMessage());
            if (response.Value.Error.Is())
                return ReportError("Ошибка при получении данных по корреляционной матрице: " + response.Value.Error);
            // An empty element list is reported as missing data for the date rather than returned
            // as an empty matrix.
            if (!response.Value.Elements.HasAny())
                return ReportError($"Нет данных по корреляционной матрице на дату '{date}'");

            return VaRMatrixFromResponse(matrixType, riskFactors, response.Value);
        }

        /// <summary>
        /// Throws when the instrument is not in the cache or the API fails. The cache hit is a
        /// tuple whose second item is the fintool, which is queried by its primary id.
        /// </summary>
        public async Task<LiquidityAdjustmentResponseExt> GetLiquidityAdjustmentAsync(TypedId instrumentTypedId, DateTime date)
        {
            if (!_fintoolCache.TryFindItem(instrumentTypedId, out var found))
                throw new Exception("Указанный инструмент не найден");
            var fintool = found.Item2;
            var liq = await _riskApi.LiquidityAdjustment2Async<LiquidityAdjustment2Request, LiquidityAdjustmentResponseExt>(new LiquidityAdjustment2Request
            {
                id = fintool.GetPrimaryId().ToString(),
                date = date
            })
                                    .ValueOrThrow();
            // The response is relabelled with the caller's id, not the primary id sent to the API.
            liq.ID = instrumentTypedId.Id;

            // Face value is fetched only for formula 1 with a Mean_Omega present; otherwise
            // Face_value stays as the API returned it.
            if (liq.Formula_ID == 1 && liq.Mean_Omega != null)
                liq.Face_value = await GetFaceValue();

            async Task<decimal?> GetFaceValue()
            {
                // Asks for the absolute, not percent, residual face value on the same date, by
                // ISIN or by registration code when the ISIN is null.
                ResidualFaceValueResponse responseFaceValue = (await _infoApi.ResidualFaceValueAsync(new ResidualFaceValueRequest
                {
                    id = fintool.isincode ?? fintool.regcode,
                    date = date,
                    isPercent = false,
                    isCloseRegister = false
                })).ValueOrThrow();

                return responseFaceValue.FaceValue;
            }

            return liq;
        }

        public async Task<Object[]> GetLiquidityAdjustmentArrayAsync(TypedId id, DateTime date, String[] fields)
        {
            var liq = await GetLiquidityAdjustmentAsync(id, date);
            // A null adjustment gives "#ERROR" for each requested field, so the row keeps the
            // requested width.
            return
                liq != null
                    ? liq.GetValuesArray(fields)
                    : fields.Select(x => "#ERROR").ToArray();
        }

        public PercentRiskType? GetRiskAvailability(CallInfo callInfo, string isin, DateTime date, string riskType, string edition = "")
        {
            return GetRiskAvailability(callInfo, new InstrumentHasRiskRequest
            {
                isin = isin,
                date = date,
                riskType = riskType,
                edition = edition
            });
        }

        public PercentRiskType? GetRiskAvailability(CallInfo callInfo, InstrumentHasRiskRequest request)
        {
            // A null or empty ISIN counts as no risk and the service is not called.
            if (String.IsNullOrEmpty(request.isin))
                return PercentRiskType.Zero;

            // Returns the raw flag boxed. It gives null after setting the call's error,
            // HasRiskValue when that is present, and otherwise HasRisk.
            object GetHasRisk()
            {
                var response = Task.Run(async () => await _instrumentHasRiskProvider.GetInstrumentHasRiskAsync(request)).Result;

                if (response == null || !response.Error.IsNone())
                {
                    callInfo.SetError(BaseParamsParser.GenericMessage($"Ошибка при определении наличия риска '{request.riskType}' для '{request.isin}': " + response?.Error));
                    return null;
                }

                if (response.HasRiskValue.HasValue)
                {
                    return response.HasRiskValue.Value;
                }

                return response.HasRisk;
            }

            var result = GetHasRisk();
            // An Int32 is parsed with Zero as the fallback, true gives Hundred, and false or any
            // other type gives Zero. Null stays null, so the error already set on the call stands.
            switch (result)
            {
                case null: return null;
                case Int32 i: return BaseParamsParser.Parse(result, PercentRiskType.Zero);
                case Boolean b: return b ? PercentRiskType.Hundred : PercentRiskType.Zero;
                default: return PercentRiskType.Zero;
            }
        }

        /// <summary>
        /// Only elements whose FirstType and SecondType are both 0 are placed. The cell takes Cor
        /// or EMAcov according to matrixType, and each off-diagonal value is mirrored so the result
        /// is symmetric. Cells with no value stay null.
        /// </summary>
        private Object[,] VaRMatrixFromResponse(MatrixType matrixType, Int32[] riskFactors, VarMatrixResponse response)
        {
            Object[,] GetFullMatrix()
            {
                // The full matrix side is the largest factor number, and factor n goes to index
                // n-1. E.g. factors rf1 to rf3 give a 3x3 matrix, with the rf2/rf3 value at [1,2]
                // and [2,1].
                var max = GetMaxRiskFactor();
                var matrix = new Object[max, max];
                foreach (var el in response.Elements.Where(
                    e => e.FirstType == 0 &&
                         e.SecondType == 0
                    ))
                {
                    var iData = SideToInt32(el.First) - 1;
                    var jData = SideToInt32(el.Second) - 1;
                    var value = ElementValue(el);
                    if (value.HasValue)
                    {
                        matrix[iData, jData] = value;
                        if (iData != jData)
                        {
                            matrix[jData, iData] = matrix[iData, jData];
                        }
                    }
                }

                return matrix;
            }

            // Only Correlation and EMA have a source field. Any other matrix type, or a missing
            // value, yields null and leaves the cell empty.
            Double? ElementValue(VarMatrixElement element)
            {
                switch (matrixType)
                {
                    case MatrixType.Correlation:
                        if (element.Cor.HasValue)
                            return Convert.ToDouble(element.Cor.Value);
                        break;
                    case MatrixType.EMA:
                        if (element.EMAcov.HasValue)
                            return Convert.ToDouble(element.EMAcov.Value);
                        break;
                }
                return null;
            }

            // Accepts "rf12", "RF12" or "12" as factor 12; text that does not parse as a number
            // gives 0.
            Int32 SideToInt32(String side)
                => int.TryParse(side.ToLower().StartsWith("rf") ? side.Substring(2) : side, out var number)
                    ? number
                    : 0;

            // Scans all elements whatever their types, so the full matrix is sized for every
            // factor named in the response.
            Int32 GetMaxRiskFactor()
            {
                Int32 maxFactor = 0;
                foreach (var element in response.Elements)
                {
                    var first = SideToInt32(element.First);
                    if (first > maxFactor)
                    {
                        maxFactor = first;
                    }

                    var second = SideToInt32(element.Second);
                    if (second > maxFactor)
                    {
                        maxFactor = second;
                    }
                }

                return maxFactor;
            }

            // With no factor filter the full matrix is returned; otherwise rows and columns follow
            // the caller's factor order.
            if (riskFactors == null || riskFactors.Length == 0)
                return GetFullMatrix();
            var size = riskFactors.Length;
            var result = new Object[size, size];
            // Maps each factor number to its output position; a repeated factor makes
            // Dictionary.Add throw ArgumentException. E.g. riskFactors {5, 2} maps 5 to 0 and 2 to
            // 1, so an rf2/rf5 value of 0.3 lands at [1,0] and [0,1].
            var indicesMapping = new Dictionary<Int64, Int64>();
            for (Int32 i = 0; i < size; ++i)
                indicesMapping.Add(riskFactors[i], i);
            foreach (var element in response.Elements.Where(
                e => e.FirstType == 0 &&
                     e.SecondType == 0
                ))
            {
                var firstIR = SideToInt32(element.First);
                // Elements naming a factor outside the filter are skipped; requested factors
                // absent from the response leave null cells.
                if (indicesMapping.TryGetValue(firstIR, out var iData))
                {
                    var secondIR = SideToInt32(element.Second);
                    if (indicesMapping.TryGetValue(secondIR, out var jData))
                    {
                        var value = ElementValue(element);
                        if (value.HasValue)
                        {
                            result[iData, jData] = value;
                            if (iData != jData)
                            {
                                result[jData, iData] = value;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
