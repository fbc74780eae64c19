/*
 * COM-visible facade over the Info provider for reference data on instruments, companies, roles,
 * classifications, listings, licences and categories. Each method hands its reflection info, this
 * instance, a provider delegate and the raw COM arguments to MakeComCallAsync. It then converts
 * the outcome with GetTableResult, or with GetValue<bool> for IsReinsurerCode. The classification
 * methods also strip identifier columns with WithoutColumns, and their single-date forms map one
 * date onto a from–to period.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера Info
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Info")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("9860a36b-1a74-11ea-88a1-186024a4f1ba")]
	public class InfoComApi : BaseComApi, IInfoComApi
	{
		/// <summary>
		/// Resolved during construction, before any COM method runs, and shared by every call on
		/// this instance.
		/// </summary>
		private readonly IInfoComProvider _provider = Container.Resolve<IInfoComProvider>();

        /// <summary>
        /// Removed from both emitent classification results, so those tables come back without
        /// these five identifier columns.
        /// </summary>
        private static readonly string[] _excludeFields = new[] { "fintoolid", "isin", "reg_code", "code", "id_code" };
		/// <summary>
		/// The fintool classification results drop only code and id_code, so fintoolid, isin and
		/// reg_code stay in them.
		/// </summary>
		private static readonly string[] _fintoolExcludeFields = new[] { "code", "id_code" };

		[Description("Возвращает список идентификаторов глобальных инструментов или полный набор полей по соответствию инструмент-организация-роль по заданным ролям")]
		public ITableResult FintoolByRole(object companyIds, object roles = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.FintoolByRoleAsync, companyIds, roles).GetTableResult();

		[Description("Возвращает список идентификаторов глобальных инструментов или полный набор полей по соответствию инструмент-организация-роль по заданным ролям")]
		public ITableResult CompanyByRole(object instrumentIds, object roles = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.CompanyByRoleAsync, instrumentIds, roles).GetTableResult();

		/// <summary>
		/// usage is a plain int, so COM callers that leave it out get 0.
		/// </summary>
		[Description("Классификаторы для инструментов и эмитентов")]
		public ITableResult ClassificationCodes(int usage = 0)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.ClassificationCodesAsync, usage).GetTableResult();

		/// <summary>
		/// instrumentTypedIds may hold several typed ids; withStat is off by default and is
		/// forwarded to FintoolListingAsync.
		/// </summary>
		[Description("Уровень листинга и суммарные объемы торгов по нескольким инструментам")]
		public ITableResult FintoolListingMulti(object instrumentTypedIds, object date = null, bool withStat = false)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.FintoolListingAsync, instrumentTypedIds, date, withStat).GetTableResult();

		/// <summary>
		/// The lambda sets the types that the raw arguments reach the provider as: TypedId[],
		/// long[] and DateTime?. It passes the one date d as both period ends, so this is the
		/// period query from d to d. A null date stays null at both ends.
		/// </summary>
		[Description("Возвращает классификацию эмитентов за дату")]
		public ITableResult GetEmitentClassificationCodes(object codeTypes, object classificationCodes = null, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this,
				(TypedId[] codes, long[] classifications, DateTime? d) => _provider.GetEmitentClassificationCodesAsync(codes, classifications, d, d),
				codeTypes, classificationCodes, date).GetTableResult().WithoutColumns(_excludeFields);

		/// <summary>
		/// Uses the same provider call as the date form but with separate dateFrom and dateTo; the
		/// same five columns are removed afterwards.
		/// </summary>
		[Description("Возвращает классификацию эмитентов за период")]
		public ITableResult GetEmitentClassificationCodesByPeriod(object codeTypes, object classificationCodes = null, object dateFrom = null, object dateTo = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentClassificationCodesAsync, codeTypes, classificationCodes, dateFrom, dateTo).GetTableResult().WithoutColumns(_excludeFields);

		/// <summary>
		/// Date form for instruments: d becomes both period ends, as for emitents, and only code
		/// and id_code are removed from the result.
		/// </summary>
		[Description("Возвращает классификацию инструментов за дату")]
		public ITableResult GetFintoolClassificationCodes(object codeTypes, object classificationCodes = null, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this,
				(TypedId[] codes, long[] classifications, DateTime? d) => _provider.GetFintoolClassificationCodesAsync(codes, classifications, d, d),
				codeTypes, classificationCodes, date).GetTableResult().WithoutColumns(_fintoolExcludeFields);

		/// <summary>
		/// Period form of the instrument classification query; its columns are trimmed with
		/// _fintoolExcludeFields, not _excludeFields.
		/// </summary>
		[Description("Возвращает классификацию инструментов за период")]
		public ITableResult GetFintoolClassificationCodesByPeriod(object codeTypes, object classificationCodes = null, object dateFrom = null, object dateTo = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFintoolClassificationCodesAsync, codeTypes, classificationCodes, dateFrom, dateTo).GetTableResult().WithoutColumns(_fintoolExcludeFields);

		[Description("Возвращает лицензии профучастников")]
		public ITableResult GetProfParticipants(object date = null, object profParticipantType = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetProfParticipantsAsync, date, profParticipantType).GetTableResult();

		[Description("Проверяет коды инструментов")]
		public ITableResult CheckInstrumentIds(object ids)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.CheckInstrumentIdsAsync, ids).GetTableResult();

		[Description("Проверяет коды компаний")]
		public ITableResult CheckCompanyIds(object ids)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.CheckCompanyIdsAsync, ids).GetTableResult();

		/// <summary>
		/// ids may be left out, and the call helper then receives null in its place.
		/// </summary>
		[Description("Возвращает основные параметры компаний")]
		public ITableResult GetCompaniesReferenceParams(object ids = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompaniesReferenceParamsAsync, ids).GetTableResult();

		[Description("Возвращает основные параметры инструментов")]
		public ITableResult GetInstrumentReferenceParams(object ids = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetInstrumentReferenceParamsAsync, ids).GetTableResult();

		/// <summary>
		/// filter is optional and reaches the call helper as null when omitted.
		/// </summary>
		[Description("Возвращает основные параметры инструментов по фильтру")]
		public ITableResult GetInstrumentReferenceParamsByFilter(object filter = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetInstrumentReferenceParamsByFilterAsync, filter).GetTableResult();

		/// <summary>
		/// Returns a single bool instead of a table, read from the call result with
		/// GetValue&lt;bool&gt;; date is optional.
		/// </summary>
		[Description("Проверяет, имеет ли компания лицензию перестраховщика")]
		public bool IsReinsurerCode(object typedId, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.IsReinsurerCodeAsync, typedId, date).GetValue<bool>();

		[Description("Возвращает данные по конвертациям инструментов")]
		public ITableResult GetFintoolConvertation(object codes)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFintoolConvertationAsync, codes).GetTableResult();

		[Description("Возвращает основные выпуски акций по кодам дополнительных")]
		public ITableResult GetMainIssues(object codes)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetMainIssuesAsync, codes).GetTableResult();

		[Description("Возвращает таблицу документов эмиссии по заданному списку инструментов")]
		public ITableResult GetEmissionDocs(object ids = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmissionDocsAsync, ids).GetTableResult();

		/// <summary>
		/// Takes no arguments, so no COM values follow the provider method group.
		/// </summary>
		[Description("Возвращает таблицу инструментов")]
		public ITableResult GetSecurities()
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetSecuritiesAsync).GetTableResult();

		[Description("Возвращает инструменты, связанные с организацией")]
		public ITableResult GetInstrumentsByCompany(object companyTypedId, object roles = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetInstrumentsByCompanyAsync, companyTypedId, roles).GetTableResult();

		/// <summary>
		/// filter is a plain string and arrives as given; instrumentTypedIds may be left out.
		/// </summary>
		[Description("Возвращает торговые инструменты")]
		public ITableResult GetTradingInstruments(object instrumentTypedIds = null, string filter = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTradingInstrumentsAsync, instrumentTypedIds, filter).GetTableResult();

		/// <summary>
		/// Forwards to CheckRuPriceIdsResultAsync and returns the provider's table with no columns
		/// removed.
		/// </summary>
		[Description("Проверяет коды инструментов ЦЦ НРД")]
		public ITableResult CheckRuPriceIds(object instrumentTypedIds, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.CheckRuPriceIdsResultAsync, instrumentTypedIds, date).GetTableResult();

		[Description("Проверяет коды ПФИ")]
		public ITableResult CheckDerivativeIds(object instrumentTypedIds)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.CheckDerivativeIdsAsync, instrumentTypedIds).GetTableResult();

		[Description("Возвращает категории компаний")]
		public ITableResult GetEmitentsCategories(object companyTypedIds)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentsCategoriesAsync, companyTypedIds).GetTableResult();

		[Description("Возвращает категории инструментов")]
		public ITableResult GetFintoolsCategories(object instrumentTypedIds)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFintoolsCategoriesAsync, instrumentTypedIds).GetTableResult();

		/// <summary>
		/// roles is optional here, as it is in FintoolByRole and CompanyByRole.
		/// </summary>
		[Description("Организации и их роли применительно к заданному инструменту")]
		public ITableResult GetIssueOrgAndRoles(object instrumentTypedIds, object roles = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetIssueOrgAndRolesAsync, instrumentTypedIds, roles).GetTableResult();
    }
}
