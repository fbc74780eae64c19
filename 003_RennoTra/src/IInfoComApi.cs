/*
 * COM-visible contract for instrument and company reference data. Every method but IsReinsurerCode
 * returns an ITableResult. Identifier lists, dates and roles are typed object so a COM caller can
 * pass a scalar, an array or nothing, and most of those parameters default to null.
 */
using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("9860a36a-1a74-11ea-88a1-186024a4f1ba")]
    public interface IInfoComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// FintoolByRole and CompanyByRole mirror each other. One goes from company ids to
        /// instruments and the other from instrument ids to companies, and both may be called
        /// without roles.
        /// </summary>
        [Description("Возвращает список идентификаторов глобальных инструментов или полный набор полей по соответствию инструмент-организация-роль по заданным ролям")]
        ITableResult FintoolByRole(object companyIds, object roles = null);

        [Description("Возвращает список идентификаторов глобальных инструментов или полный набор полей по соответствию инструмент-организация-роль по заданным ролям")]
        ITableResult CompanyByRole(object instrumentIds, object roles = null);

        /// <summary>
        /// usage is a plain int defaulting to 0, unlike the object-typed arguments elsewhere in
        /// this interface.
        /// </summary>
        [Description("Классификаторы для инструментов и эмитентов")]
        ITableResult ClassificationCodes(int usage = 0);

        [Description("Уровень листинга и суммарные объемы торгов по нескольким инструментам")]
        ITableResult FintoolListingMulti(object instrumentTypedIds, object date = null, bool withStat = false);

        /// <summary>
        /// Classification queries come in pairs for issuers and for instruments. The by-date form
        /// takes one optional date, and the by-period form takes dateFrom and dateTo. codeTypes is
        /// required in all four.
        /// </summary>
        [Description("Возвращает классификацию эмитентов за дату")]
        ITableResult GetEmitentClassificationCodes(object codeTypes, object classificationCodes = null, object date = null);

        [Description("Возвращает классификацию эмитентов за период")]
        ITableResult GetEmitentClassificationCodesByPeriod(object codeTypes, object classificationCodes = null, object dateFrom = null, object dateTo = null);

        [Description("Возвращает классификацию инструментов за дату")]
        ITableResult GetFintoolClassificationCodes(object codeTypes, object classificationCodes = null, object date = null);

        [Description("Возвращает классификацию инструментов за период")]
        ITableResult GetFintoolClassificationCodesByPeriod(object codeTypes, object classificationCodes = null, object dateFrom = null, object dateTo = null);

        [Description("Возвращает лицензии профучастников")]
        ITableResult GetProfParticipants(object date = null, object profParticipantType = null);

        /// <summary>
        /// The check methods take the codes to test as a single object argument and report the
        /// outcome as a table.
        /// </summary>
        [Description("Проверяет коды инструментов")]
        ITableResult CheckInstrumentIds(object ids);

        [Description("Проверяет коды компаний")]
        ITableResult CheckCompanyIds(object ids);

        /// <summary>
        /// ids may be omitted here and in GetInstrumentReferenceParams.
        /// </summary>
        [Description("Возвращает основные параметры компаний")]
        ITableResult GetCompaniesReferenceParams(object ids = null);

        [Description("Возвращает основные параметры инструментов")]
        ITableResult GetInstrumentReferenceParams(object ids = null);

        [Description("Возвращает основные параметры инструментов по фильтру")]
        ITableResult GetInstrumentReferenceParamsByFilter(object filter = null);

        /// <summary>
        /// Returns a bool rather than a table, so the caller gets a single yes/no value for one
        /// typedId, with date optional.
        /// </summary>
        [Description("Проверяет, имеет ли компания лицензию перестраховщика")]
        bool IsReinsurerCode(object typedId, object date = null);

        [Description("Возвращает данные по конвертациям инструментов")]
        ITableResult GetFintoolConvertation(object codes);

        [Description("Возвращает основные выпуски акций по кодам дополнительных")]
        ITableResult GetMainIssues(object codes);

        [Description("Возвращает таблицу документов эмиссии по заданному списку инструментов")]
        ITableResult GetEmissionDocs(object ids = null);

        [Description("Возвращает таблицу инструментов")]
        ITableResult GetSecurities();

        [Description("Возвращает инструменты, связанные с организацией")]
        ITableResult GetInstrumentsByCompany(object companyTypedId, object roles = null);

        /// <summary>
        /// filter here is a string, whereas GetInstrumentReferenceParamsByFilter takes its filter
        /// as an object.
        /// </summary>
        [Description("Возвращает торговые инструменты")]
        ITableResult GetTradingInstruments(object instrumentTypedIds = null, string filter = null);

        [Description("Проверяет коды инструментов ЦЦ НРД")]
        ITableResult CheckRuPriceIds(object instrumentTypedIds, object date = null);

        [Description("Проверяет коды ПФИ")]
        ITableResult CheckDerivativeIds(object instrumentTypedIds);

        [Description("Возвращает категории компаний")]
        ITableResult GetEmitentsCategories(object companyTypedIds);

        [Description("Возвращает категории инструментов")]
        ITableResult GetFintoolsCategories(object instrumentTypedIds);

        [Description("Организации и их роли применительно к заданному инструменту")]
        ITableResult GetIssueOrgAndRoles(object instrumentTypedIds, object roles = null);
    }
}
