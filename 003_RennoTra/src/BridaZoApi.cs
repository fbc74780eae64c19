/*
 * Exposes reference-data, VaR, yield-curve and country-union requests to COM clients. Each call is
 * forwarded to a provider resolved from Container when the object is created. Most methods take
 * one of two shapes. Tabular answers use MakeComCallAsync with an async provider method, followed
 * by GetTableResult. Single values and arrays use PrepareComCall with the raw arguments, followed
 * by ReturnComCall. PreloadReferenceData and SendUnknownCodes are written out by hand: they call
 * telemetry first, then parse the code list into TypedId values and stop early when parsing fails.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using RennoTra.Common;
using RennoTra.ElrolorApiSupport;
using RennoTra.Helpers;
using RennoTra.Providers;
using DataHubAdapter;
using Common;

using BridaZo.Common;
using RennoTra.Models;

namespace RennoTra
{
    /// <summary>
    /// ClassInterfaceType.None stops a class interface from being generated, so COM clients reach
    /// these members through IBridaZoComApi.
    /// </summary>
    [Description("COM-интерфейс класса BridaZoApi")]
    [Guid("9860a316-1a74-11ea-88a1-186024a4f1ba")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class BridaZoApi : BaseComApi, IBridaZoComApi
    {
        /// <summary>
        /// Field initializers run on each construction, so every instance resolves its own
        /// providers from Container. _provider serves every call except PreloadReferenceData,
        /// SendUnknownCodes and GetGCurveParams.
        /// </summary>
        private readonly IBridaZoComProvider _provider = Container.Resolve<IBridaZoComProvider>();
        /// <summary>
        /// Read only by PreloadReferenceData.
        /// </summary>
        private readonly IFinToolCache _finToolCache = Container.Resolve<IFinToolCache>();
        /// <summary>
        /// Read only by GetGCurveParams.
        /// </summary>
        private readonly IBondComProvider _bondComProvider = Container.Resolve<IBondComProvider>();
        /// <summary>
        /// Загружает в кэш данные по списку инструментов для последующего использования в функции ReferenceParams
        /// </summary>
        [Description("Загружает в кэш данные по списку инструментов для последующего использования в функции ReferenceParams")]
        public void PreloadReferenceData(
            [Description("Коды инструментов")]object ids = null,
            [Description("Типы кодов инструментов (устарело, не используется)")]object idTypes = null,
            [Description("Выводимые поля (устарело, не используется)")]object fields = null)
        {
            // Runs before the ids are checked, so a call with an unparsable list still reaches
            // Telemetry.AddCOMRecord.
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            // TryParse turns the raw COM value into TypedId[]. When it reports failure, the method
            // ends without touching the cache.
            if (!ids.TryParse(out TypedId[] finToolIds))
            {
                return;
            }

            // Looks the parsed ids up through the cache and passes the result, with Logger and the
            // method name for context, to HasNoValidCodes. The caller gets nothing back either
            // way.
            _finToolCache.FindItems(finToolIds).HasNoValidCodes(Logger, "PreloadReferenceData");
        }

        /// <summary>
        /// Отправляет запрос на добавление кодов, не найденных в БД Evtalio
        /// </summary>
        /// <param name="codes">Идентификаторы инструментов (ISIN, RegCode, NRDCode), (список через запятую, массив или ссылка на диапазон ячеек)</param>
        /// <param name="header">Заголовок сообщения</param>
        /// <param name="phone">Номер телефона отправителя</param>
        /// <param name="email">Электронный почтовый адрес отправителя</param>
        [Description("Отправляет запрос на добавление кодов, не найденных в БД Evtalio")]
        public bool SendUnknownCodes(
            [Description("Идентификаторы инструментов (ISIN, RegCode, NRDCode), (список через запятую, массив или ссылка на диапазон ячеек)")]object codes,
            [Description("Заголовок сообщения")]string header,
            [Description("Номер телефона отправителя")]string phone = null,
            [Description("Электронный почтовый адрес отправителя")]string email = null)
        {
            // As in PreloadReferenceData, telemetry comes before any argument check.
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            // When the codes cannot be parsed into TypedId[], the caller gets false and
            // Data.SendUnknownCodes is never reached.
            if (!codes.TryParse(out TypedId[] typedCodes))
            {
                return false;
            }

            // Otherwise the answer is whatever Data.SendUnknownCodes returns for the parsed codes,
            // the header and the optional phone and email, which stay null when omitted.
            return Data.SendUnknownCodes(typedCodes, header, phone, email);
        }

        /// <summary>
        /// MethodBase.GetCurrentMethod() hands the helper this method's metadata. depth is
        /// forwarded with the async provider method, and the outcome becomes an ITableResult.
        /// </summary>
        [Description("Возвращает классификатор инструментов по одному, двум или трем уровням иерархии")]
        public ITableResult GetSecQualifier(int depth)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetSecQualifierAsync, depth).GetTableResult();

        [Description("Возвращает значения енумератора и их описания.")]
        public ITableResult GetEnumValues(string name)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEnumValuesAsync, name).GetTableResult();

        /// <summary>
        /// COM defaults are alpha 0.99, tVar 10, curRisk false, fields null, modelId -1 and
        /// lastKnownData true. All eight values go to PrepareComCall in signature order.
        /// ReturnComCall then runs GetVaRData, and its out value is discarded.
        /// </summary>
        [Description("Возвращает данные для расчета Value at Risk и Expected Shortfall")]
        public object GetVaRData(string id, DateTime date, [Optional, DefaultParameterValue(0.99)] double alpha, [Optional, DefaultParameterValue(10)] int tVar, [Optional, DefaultParameterValue(false)] bool curRisk, [Optional, DefaultParameterValue(null)] string fields, [Optional, DefaultParameterValue(-1)] int modelId, bool lastKnownData = true)
            => MethodBase.GetCurrentMethod().PrepareComCall(this, id, date, alpha, tVar, curRisk, fields, modelId, lastKnownData).ReturnComCall(out _, _provider.GetVaRData);

        /// <summary>
        /// The lambda turns the sentinel modelId -1 into null before calling the provider: -1 gives
        /// null, 7 gives 7. Its typed parameters take date, matrixType and riskFactors as DateTime,
        /// MatrixType and int[], although the method receives them as object and int.
        /// </summary>
        [Description("Возвращает двумерный массив - корреляционную матрицу факторов риска VaR")]
        public object GetVaRMatrix([Optional, DefaultParameterValue(-1)] int modelId, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] int matrixType, [Optional, DefaultParameterValue(null)] object riskFactors)
            => MethodBase.GetCurrentMethod().PrepareComCall(this, modelId, date, matrixType, riskFactors).ReturnComCall(out _,
                (long model, DateTime d, MatrixType type, int[] factors) => _provider.GetVaRMatrix(model == -1 ? null : (long?)model, d, type, factors));

        /// <summary>
        /// The generic provider method is closed over GCurvePoint. The result is cast with as, so
        /// anything that is not an IGCurvePoint reaches the caller as null. days defaults to 90.
        /// </summary>
        [Description("Расчет точки G-curve Мосбиржи")]
        public IGCurvePoint GCurve(object date, [Optional, DefaultParameterValue(90)] object days)
            => MethodBase.GetCurrentMethod().PrepareComCall(this, date, days).ReturnComCall(out _, _provider.GCurve<GCurvePoint>) as IGCurvePoint;

        /// <summary>
        /// curveDate defaults to null and yieldType to the text YIELD_AGG.
        /// </summary>
        [Description("Расчет G-спреда к КБД Мосбиржи")]
        public object GSpread(string id, object calcDate, [Optional, DefaultParameterValue(null)] object curveDate, [Optional, DefaultParameterValue("YIELD_AGG")] object yieldType)
            => MethodBase.GetCurrentMethod().PrepareComCall(this, id, calcDate, curveDate, yieldType).ReturnComCall(out _, _provider.GSpread);

        /// <summary>
        /// The is true pattern maps the boxed outcome to bool: only a boxed true gives true, while
        /// null, false or anything else gives false.
        /// </summary>
        [Description("Проверяет, входит ли страна в одно или несколько объединений")]
        public bool CheckUnion(string oksmCode, object unions)
            => MethodBase.GetCurrentMethod().PrepareComCall(this, oksmCode, unions).ReturnComCall(out _, _provider.CheckUnion) is true;

        /// <summary>
        /// beginDate is optional even though the required endDate follows it, which COM optional
        /// attributes allow. curveName, typeYield and typePeriod default to RU, Y and Y.
        /// </summary>
        [Description("Расчет кривых доходности")]
        public object YCurve([Optional, DefaultParameterValue(null)] object beginDate, object endDate, [Optional, DefaultParameterValue("RU")] string curveName, [Optional, DefaultParameterValue("Y")] string typeYield, [Optional, DefaultParameterValue("Y")] string typePeriod, [Optional, DefaultParameterValue(null)] object periods)
            => MethodBase.GetCurrentMethod().PrepareComCall(this, beginDate, endDate, curveName, typeYield, typePeriod, periods).ReturnComCall(out _, _provider.YCurve);

        /// <summary>
        /// Only date is optional; the three lists go through as raw objects.
        /// </summary>
        [Description("Возвращает данные отчета по рыночной активности")]
        public ITableResult GetMarketActivity(object instrumentsCodes, object tradeSites, object periods, [Optional, DefaultParameterValue(null)] object date)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetMarketActivityAsync, instrumentsCodes, tradeSites, periods, date).GetTableResult();

        /// <summary>
        /// Unlike the rest of the class, this uses the bond provider. Both dates may be omitted and
        /// then pass as null.
        /// </summary>
        [Description("Возвращает параметры КБД за заданный период")]
        public ITableResult GetGCurveParams(object dateFrom = null, object dateTo = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetGCurvePeriodAsync, dateFrom, dateTo).GetTableResult();
    }
}
