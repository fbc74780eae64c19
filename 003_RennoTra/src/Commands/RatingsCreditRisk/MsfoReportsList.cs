/*
 * Produces the list of IFRS reports for the requested codes. It loads the field descriptions and
 * adjusts the number formats of the OGRN columns. It then fetches reports for the codes and report
 * type, filters and sorts them, and hands the selected columns and rows to the shared option
 * builder. The companies cache is used only to correct the requested codes in each row.
 */
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Forms;
using RennoTra.Providers;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Caches;

namespace RennoTra.Commands.RatingsCreditRisk
{
	#region MsfoReportsList

	/// <summary>Состав отчётности МСФО.</summary>
	[CommandCustom("Состав отчётности МСФО",
		Parameters = new[]
		{
			"Q1: Период*",
			"G1: Критерий поиска",
			"Q1: Тип отчётности МСФО"
		})]
	[CommandAlias("Состав МСФО", "МСФООтчеты", "msfo")]
	internal class MsfoReportsList: BaseNonmodalCommand<IMsfoReportsListSettingsForm, MsfoReportsListSettings, MsfoCustomReportListFieldsCmd>
	{
		private readonly IUniversalFieldsProvider _fieldsProvider;
		private readonly IFinReportComProvider _finReportComProvider;
		private readonly ICompaniesCache _companiesCache;

		public MsfoReportsList(IUniversalFieldsProvider fieldsProvider, IFinReportComProvider finReportComProvider,
				ICompaniesCache companiesCache)
		{
			_fieldsProvider = fieldsProvider;
			_finReportComProvider = finReportComProvider;
			_companiesCache = companiesCache;
		}

		public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MsfoReportsListSettings settings)
		{
			var allFields = _fieldsProvider.GetFields<MsfoCustomReportListFields>();
			allFields = allFields.ForEach(f =>
			{
				// Codes are matched exactly. The numeric OGRN column hides zeros while its string
				// form shows them, and all other fields keep their formats.
				if (f.Code == "ogrn") f.NumberFormat = ExcelNumberFormat.NumberZeroHidden;
				if (f.Code == "ogrn_as_string") f.NumberFormat = ExcelNumberFormat.NumberShowZero;
			});
			var listFields = await _finReportComProvider.GetReportsListAsync(settings.Codes, settings.MSFOReportType);
			// Keeps rows that carry a requested-code error as well as rows with a positive
			// instrument id, so code errors still reach the sheet. Rows then pass through
			// duplicate filtering and requested-code updating, and are ordered by INN and then by
			// period name.
			var filteredListFields = listFields
				.Where(r => r.RequestedCodeError.HasAny() || r.fininstId > 0)
				.FilterDuplicatesNotFoundReports()
				.UpdateRequestedCodesDistinct(_companiesCache, settings.Codes)
				.OrderBy(r => r.inn)
				.ThenBy(r => r.period_name).ToList();
			
			return CommandsExt.GetCommonOptions(allFields.GetSelectedTuple(settings.SelectedFields, settings.HeaderType), filteredListFields, settings);
		}
	}

	#endregion // MsfoReportsList
}
