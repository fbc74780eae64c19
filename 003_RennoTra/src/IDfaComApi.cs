/*
 * Declares the COM-visible API for DFA issues, covering classification, common data, valid codes,
 * event calendars, defaults, auctions, floater rules, code checks, role lookups and emission
 * documents, each returned as an ITableResult. Several methods mirror ones on IBondComApi, but
 * every optional date here is object and some flags default differently.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("2ad57532-e18b-495d-84ec-52f5d6a93c96")]
    public interface IDfaComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Возвращает классификацию выпуска ЦФА")]
        ITableResult GetClassification();

        [Description("Возвращает общие данные по выпускам ЦФА")]
        ITableResult GetCommonData(object typeIds);

        [Description("Возвращает коды ЦФА, действующие в указанном промежутке времени")]
        ITableResult GetFintoolClassificationCodes([Optional] [DefaultParameterValue(null)] object dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo);

        /// <summary>
        /// isShowDefault defaults to false here, whereas IBondComApi.GetCashFlowCalendar defaults
        /// its flag of the same name to true.
        /// </summary>
        [Description("Возвращает календарь событий")]
        ITableResult GetCalendar(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object eventTypes, [Optional] [DefaultParameterValue(null)] object dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo, [Optional] [DefaultParameterValue(false)] bool isShowDefault);

        [Description("Возвращает данные по дефолтам ЦФА")]
        ITableResult GetDefaultEvents([Optional] [DefaultParameterValue(null)] object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo);

        /// <summary>
        /// Same shape as IBondComApi.AuctionData: a required DateTime start and an optional object
        /// end.
        /// </summary>
        [Description("Возвращает данные по первичным размещениям")]
        ITableResult GetAuctionData(DateTime dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo);

        [Description("Получить описание правил расчета ставок для ЦФА с плавающей купонной ставкой")]
        ITableResult GetFloaterData(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object date, [Optional] [DefaultParameterValue(false)] bool showFuturePeriods);

        /// <summary>
        /// CheckDfaIds takes only the identifiers and returns its check as a table rather than as a
        /// bool.
        /// </summary>
        [Description("Проверяет коды выпусков ЦФА")]
        ITableResult CheckDfaIds(object instrumentTypedIds);

        /// <summary>
        /// GetFintoolByRole and GetCompanyByRole are the two directions of one role lookup,
        /// companies to instruments here and instruments to companies below. Both take optional
        /// roleIds and date.
        /// </summary>
        [Description("Возвращает список инструментов ЦФА по заданным компаниям и ролям")]
        ITableResult GetFintoolByRole(object companyTypedIds, [Optional] [DefaultParameterValue(null)] object roleIds, [Optional] [DefaultParameterValue(null)] object date);

        [Description("Возвращает список организаторов ЦФА по заданным инструментам и ролям")]
        ITableResult GetCompanyByRole(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object roleIds, [Optional] [DefaultParameterValue(null)] object date);

        [Description("Возвращает таблицу документов эмиссии по заданному списку ЦФА")]
        ITableResult GetEmissionDocs(object instrumentTypedIds);
    }
}
