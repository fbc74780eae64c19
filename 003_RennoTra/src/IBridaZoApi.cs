using System.ComponentModel;
using System.Runtime.InteropServices;
using Efir.DataHub.Models;
using RennoTra.Common;
using RennoTra.UI;
using System;
using RennoTra.Models;
using BridaZo.Common;
using System.Runtime.Versioning;
using Newtonsoft.Json.Linq;

namespace RennoTra
{
    /// <summary>
    /// COM identity of the data API. The Guid is written in lowercase, and Guid parsing ignores
    /// case, so the lowercase form is the same identity as the uppercase one. Keep the member order
    /// stable, because COM clients bind by position.
    /// </summary>
    [Guid("9860a317-1a74-11ea-88a1-186024a4f1ba")]
    [ComVisible(true)]
    public interface IBridaZoComApi
    {
        /// <summary>
        /// Leading member, as in the sibling interfaces. Inserting anything before it shifts every
        /// method slot below it.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>Возвращает классификатор инструментов по указанному количеству уровней иерархии</summary>
        [Description("Возвращает классификатор инструментов по одному, двум или трем уровням иерархии")]
        ITableResult GetSecQualifier(int depth);

        /// <summary>Возвращает значения енумератора и их описания.</summary>
        [Description("Возвращает значения енумератора и их описания.")]
        ITableResult GetEnumValues(string name);

        /// <summary>Загружает в кэш данные по списку инструментов для последующего использования в функции ReferenceParams</summary>
        [Description("Загружает в кэш данные по списку инструментов для последующего использования в функции ReferenceParams")]
        void PreloadReferenceData([Optional, DefaultParameterValue(null)] object ids, [Optional, DefaultParameterValue(null)] object idTypes, [Optional, DefaultParameterValue(null)] object fields);

        /// <summary>Возвращает заданное ретроспективное окно для расчета и прочие данные</summary>
        [Description("Возвращает данные для расчета Value at Risk и Expected Shortfall")]
        object GetVaRData(string id, DateTime date, [Optional, DefaultParameterValue(0.99)] double alpha, [Optional, DefaultParameterValue(10)] int tVar, [Optional, DefaultParameterValue(false)] bool curRisk, [Optional, DefaultParameterValue(null)] string fields, [Optional, DefaultParameterValue(-1)] int modelId, bool lastKnownData = true);

        /// <summary>Расчет матрицы корреляции факторов риска VaR</summary>
        [Description("Возвращает двумерный массив - корреляционную матрицу факторов риска VaR")]
        object GetVaRMatrix([Optional, DefaultParameterValue(-1)] int modelId, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] int matrixType, [Optional, DefaultParameterValue(null)] object riskFactors);

        /// <summary>Расчет G-curve</summary>
        [Description("Расчет точки G-curve Мосбиржи")]
        IGCurvePoint GCurve(object date, [Optional, DefaultParameterValue(90)] object days);

        /// <summary>Расчет спреда к Gcurve</summary>
        [Description("Расчет G-спреда к КБД Мосбиржи")]
        object GSpread(string id, object calcDate, [Optional, DefaultParameterValue(null)] object curveDate, [Optional, DefaultParameterValue("YIELD_AGG")] object yieldType);

        /// <summary>Возвращает признак вхождения заданного кода страны в заданный(е) список(ки) объединений</summary>
        [Description("Проверяет, входит ли страна в одно или несколько объединений")]
        bool CheckUnion(string oksmCode, object unions);

        /// <summary>Расчет Кривой Бескупенной Доходности</summary>
        [Description("Расчет кривых доходности")]
        object YCurve([Optional, DefaultParameterValue(null)] object beginDate, object endDate, [Optional, DefaultParameterValue("RU")] string curveName, [Optional, DefaultParameterValue("Y")] string typeYield, [Optional, DefaultParameterValue("Y")] string typePeriod, [Optional, DefaultParameterValue(null)] object periods);

        /// <summary>Отправляет запрос на добавление кодов, не найденных в БД Evtalio</summary>
        [Description("Отправляет запрос на добавление кодов, не найденных в БД Evtalio")]
        bool SendUnknownCodes(object codes, string header, string phone = null, string email = null);

        /// <summary>Возвращает данные отчета по рыночной активности инструментов</summary>
        [Description("Возвращает данные отчета по рыночной активности")]
        ITableResult GetMarketActivity(object instrumentsCodes, object tradeSites, object periods, [Optional, DefaultParameterValue(null)] object date);

        /// <summary>Возвращает параметры КБД, рассчитанные на заданный период.</summary>
        [Description("Возвращает параметры КБД за заданный период")]
        ITableResult GetGCurveParams(object dateFrom = null, object dateTo = null);
    }
}
