/*
 * Declares the async lookups for issuers and their data: classification, scoring and its
 * supporting tables, group memberships, profiles, bankruptcy lists and multipliers. Most lookups
 * are keyed by TypedId arrays, string codes or long fininst ids and narrowed by optional dates.
 * Every member returns a Task except two: KmvEmitents and MapToGroupMembers are synchronous. The
 * scoring calls share defaults where they declare them: model CorporatesIfrs, nonExpiredOnly true,
 * and source Efir on the history, stats and transformant calls.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Models.Info;
using RennoTra.LocalStorage;

namespace RennoTra.Providers
{
	public interface IEmitentComProvider
	{
		Task<IEnumerable<EmitentClassificationFields>> GetClassificationAsync(DateTime dateFrom, DateTime? dateTo, string filter);
		Task<IEnumerable<EmitentsFields>> GetEmitentListAsync(long[] ids, string filter, bool innAsString);
        Task<IEnumerable<EmitentsExtFields>> GetEmitentListExtAsync(string filter, bool innAsString);
        Task<IEnumerable<EmitentsFields>> GetEmitentByCodeAsync(TypedId code);
        Task<IEnumerable<EmitentShortInfoFieldsEx>> FindEmitentsAsync(TypedId[] typedIds);

		/// <summary>
		/// Takes string codes, while GetScoringByIdsAsync takes long fininst ids; both have the
		/// same defaults. A null source leaves the source unspecified.
		/// </summary>
		Task<List<ScoringIFields>> GetScoringByCodesAsync(string[] codes, DateTime date, ScoringSource? source = null,
			ScoringModel model = ScoringModel.CorporatesIfrs, bool nonExpiredOnly = true);

		Task<List<ScoringIFields>> GetScoringByIdsAsync(long[] fininstids, DateTime date, ScoringSource? source = null,
			ScoringModel model = ScoringModel.CorporatesIfrs, bool nonExpiredOnly = true);
		/// <summary>
		/// Unlike the two calls above, this one has no model parameter, so only the source and the
		/// expiry filter can be set.
		/// </summary>
		Task<List<ScoringExtFieldsEx>> GetScoringExtAsync(TypedId[] companyIds, DateTime date, ScoringSource? source = null,
			bool nonExpiredOnly = true);
		/// <summary>
		/// Here source has no default, so callers must always pass it;
		/// GetScoringExtTransformedAsync below has the same shape.
		/// </summary>
		Task<IEnumerable<ScoringExtForecast>> GetScoringExtForecastAsync(TypedId[] codesAndTypes, DateTime date, ScoringSource source, bool nonExpiredOnly = true);
		Task<IEnumerable<ScoringExtTransformed>> GetScoringExtTransformedAsync(TypedId[] codesAndTypes, DateTime date, ScoringSource source, bool nonExpiredOnly = true);
		/// <summary>
		/// The date is nullable and the result is one plain double, not a collection.
		/// </summary>
		Task<double> PitCoefficientAsync(DateTime? date);
		Task<IEnumerable<KmvEmitentDatesFields>> KmvEmitentDatesAsync(long[] fininstIds, DateTime? dateFrom, DateTime? dateTo);

		/// <summary>
		/// Synchronous, with no arguments, and returns raw fininst ids; its results can be fed to
		/// KmvPdAsync and KmvEmitentDatesAsync, which take long[] fininstIds.
		/// </summary>
		long[] KmvEmitents();
        Task<IEnumerable<KmvPdFields>> KmvPdAsync(long[] fininstIds, DateTime? date);

        Task<IEnumerable<PDMultipliersFields>> GetPDMultipliersAsync();

		Task<IEnumerable<ScoringHistoryFields>> GetScoringHistoryAsync(TypedId[] companyCodes, DateTime? actualOnDate = null,
			ScoringSource source = ScoringSource.Efir,
			ScoringModel model = ScoringModel.CorporatesIfrs);

		Task<IEnumerable<ScoringCoeffWeightsFields>> GetScoringCoeffWeightsAsync(ScoringSource source,
			ScoringModel model = ScoringModel.CorporatesIfrs);

		/// <summary>
		/// Source and ActualOnDate are capitalised here and in GetScoringExtStatsAsync. Named
		/// arguments in C# are case-sensitive, so callers must write them exactly as declared.
		/// </summary>
		Task<IEnumerable<ScoringStatsFields>> GetScoringStatsAsync(string sector, ScoringSource Source = ScoringSource.Efir,
			DateTime? ActualOnDate = null);

		Task<IEnumerable<ScoringExtStatsFields>> GetScoringExtStatsAsync(int horizon, string sector, ScoringSource Source = ScoringSource.Efir,
			DateTime? ActualOnDate = null);

		Task<IEnumerable<ScoringScaleFields>> GetScoringScaleAsync(ScoringScaleType scaleType);

		Task<IEnumerable<ScoringSectorWeightsFields>> GetScoringSectorWeightsAsync(ScoringSource source,
			ScoringModel model = ScoringModel.CorporatesIfrs);

		Task<double> GetScoringSlopesAsync(ScoringSource source,
			ScoringModel model = ScoringModel.CorporatesIfrs);

		Task<IEnumerable<ScoringTransformant>> GetScoringTransformantsAsync(string coefNameEng,
			DateTime? actualDate = null, ScoringSource source = ScoringSource.Efir);

		Task<IEnumerable<ScoringExtHistoryRecord>> GetScoringExtHistoryAsync(TypedId[] companyCodes, DateTime? actualOnDate = null,
			ScoringSource source = ScoringSource.Efir, bool isFiltered = false);

		Task<IEnumerable<UniversalCompanyGroupsMembersFields>> GetCompanyGroupsMembersAsync(int[] groupIds);

		/// <summary>
		/// getLatestOnly defaults to true, so callers must pass false explicitly to get every
		/// inclusion rather than the latest.
		/// </summary>
		Task<IEnumerable<CompanyGroupsByInclusionsFieldsEx>> GetCompanyGroupsByInclusionsAsync(TypedId[] companyCodes, DateTime? actualOnDate = null, bool getLatestOnly = true);

		Task<IEnumerable<ScoringExtFieldsFields>> GetScoringExtFieldsAsync();

        Task<IEnumerable<ProfileFields>> GetProfileAsync(TypedId[] codes);
        Task<IEnumerable<CompaniesFields>> GetCompaniesAsync(string filter = null);

        Task<IEnumerable<BankruptListFields>> GetBankruptListAsync(TypedId[] codes, DateTime? actualOnDate = null);

		/// <summary>
		/// The members parameter takes the element type that GetCompanyGroupsMembersAsync returns.
		/// The result type matches GetCompanyGroupsByInclusionsAsync. T must derive from
		/// CompanyGroupsMembersFields.
		/// </summary>
		IEnumerable<CompanyGroupsByInclusionsFieldsEx> MapToGroupMembers<T>(IEnumerable<T> data, IEnumerable<UniversalCompanyGroupsMembersFields> members, IEnumerable<int> groupIds)
			where T : CompanyGroupsMembersFields;

		Task<IEnumerable<MultipliersColumns>> GetMultipliersListAsync();

		/// <summary>
		/// onlyUniqueValues has no default and must be given; keepDuplicates defaults to false.
		/// Both dates are nullable.
		/// </summary>
		Task<IEnumerable<MultipliersFieldsEx>> GetMultipliersByCompaniesAsync(TypedId[] companyCodes, DateTime? startDate, DateTime? endDate,
			bool onlyUniqueValues, bool keepDuplicates = false);

		Task<IEnumerable<MultipliersTradeStatisticsFieldsEx>> GetMultipliersTradeStatisticsAsync(TypedId[] companyCodes, DateTime? startDate, DateTime? endDate);
	}
}
