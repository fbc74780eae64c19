/*
 * Builds the options for refreshing an Excel list object with a chosen company set's IFRS
 * financial reports, using settings collected in a nonmodal settings form. SetForm wires the
 * form's field-dictionary button to the fields command that matches the report type picked in the
 * form. GetUpdateOptionsAsync first lists the available reports to find their period dates, then
 * loads the rows for the chosen report type and sorts them. It pairs those rows with that type's
 * field descriptions and hands both, with the settings, to CommandsExt.GetCommonOptions.
 */
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using NetOffice.ExcelApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.RatingsCreditRisk;

class EmitentMSFOReports :
        BaseNonmodalCommand<IMsfoReportSettingsForm, MSFOReportSettings, EmitentMsfoReportsSimpleFieldsCmd>,
        ICommandWithForm
{
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IFinReportComProvider _finReportComProvider;
        private readonly ICompaniesCache _companiesCache;

        public EmitentMSFOReports(IUniversalFieldsProvider fieldsProvider, IFinReportComProvider finReportComProvider, ICompaniesCache companiesCache)
        {
                this._fieldsProvider = fieldsProvider;
                this._finReportComProvider = finReportComProvider;
                this._companiesCache = companiesCache;
        }

        /// <summary>
        /// Maps each report type to the fields command that shows its field dictionary; a type
        /// missing from this map gives null from GetValueOrDefault.
        /// </summary>
        private readonly Dictionary<MSFOReportType, Type> _fieldsCommandByReportType =
                new()
                {
                        [MSFOReportType.Primary] =  typeof(EmitentMsfoReportsSimpleFieldsCmd),
                        [MSFOReportType.Extended] = typeof(EmitentMsfoReportsExtendedFieldsCmd),
                        [MSFOReportType.Bank] = typeof(EmitentMsfoReportsBankFieldsCmd),
                        [MSFOReportType.Custom] = typeof(EmitentMsfoReportsCustomFieldsCmd)
                };

        protected override void SetForm(IMsfoReportSettingsForm form, MSFOReportSettings settings, Worksheet worksheet)
        {
                // The lambda reads form.ReportType when the button is used, not when the form is
                // set up, so switching the type in the form changes which dictionary opens.
                form.ShowFieldsDictionary = () =>
                {
                        _fieldsProvider.RunFieldsCommand((GetType(), _fieldsCommandByReportType.GetValueOrDefault(form.ReportType)));
                };
        }


        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MSFOReportSettings settings)
        {
                // The report list is used only to find period dates; the rows themselves are
                // fetched per type below.
                var reports = await _finReportComProvider.GetReportsListAsync(settings.Codes, settings.ReportType);

                DateTime[] dates;

                IEnumerable<IRequestedCode> emptyU = [];
                IEnumerable<BaseColumns> requestedFields = [];

                // With no date bounds set, every distinct period date in the list is kept;
                // otherwise only dates inside the from-to range are kept. Distinct means two
                // reports for the same period date ask for that date once.
                if (!settings.DateFromValueAddress.HasValue() && !settings.DateToValueAddress.HasValue())
                {
                        dates = reports
                                .Select(r => r.period_date)
                                .Distinct()
                                .ToArray();
                }
                else
                {
                        dates = reports
                                .Where(v => v.period_date.IsInRange(settings.DateFromValueAddress.Value, settings.DateToValueAddress.Value))
                                .Select(r => r.period_date)
                                .Distinct()
                                .ToArray();
                }


                // Each branch fetches rows and field descriptions of its own type, and all four
                // order rows by Russian short name, then period begin, then period end, so one
                // company's periods sit together in date order. Primary and any type not listed
                // here go through the default branch.
                switch (settings.ReportType)
                {
                        case MSFOReportType.Extended:
                                emptyU =
                                        (await _finReportComProvider.GetMsfoExtendedReportsAsync(settings.Codes, dates))
                                        .OrderBy(v => v.shortname_rus)
                                        .ThenBy(v => v.period_begin)
                                        .ThenBy(v => v.period_end);
                                requestedFields = _fieldsProvider.GetFields<MsfoExtendedReportFieldsEx>();

                                break;
                        case MSFOReportType.Bank:
                                emptyU =
                                        (await _finReportComProvider.GetMsfoBankReportsAsync(settings.Codes, dates))
                                        .OrderBy(v => v.shortname_rus)
                                        .ThenBy(v => v.period_begin)
                                        .ThenBy(v => v.period_end);
                                requestedFields = _fieldsProvider.GetFields<MsfoBankReportFieldsEx>();
                                break;
                        // Custom reports are requested by the from and to values directly, so the
                        // dates found above are not used for this type.
                        case MSFOReportType.Custom:
                                emptyU =
                                        (await _finReportComProvider.GetAllCustomMsfoReportsAsync(settings.Codes,
                                                settings.DateFromValueAddress.Value, settings.DateToValueAddress.Value))
                                        .OrderBy(v => v.shortname_rus)
                                        .ThenBy(v => v.period_begin)
                                        .ThenBy(v => v.period_end);
                                requestedFields = _fieldsProvider.GetFields<CustomMsfoReportFieldsEx>();
                                break;
                        default:
                                emptyU =
                                        (await _finReportComProvider.GetMsfoReportsAsync(settings.Codes, dates))
                                        .OrderBy(v => v.shortname_rus)
                                        .ThenBy(v => v.period_begin)
                                        .ThenBy(v => v.period_end);
                                requestedFields = _fieldsProvider.GetFields<MsfoReportFieldsHyperEx>();
                                break;
                }
		var fields = requestedFields;
                // With no fields selected, every field code of the type is requested; for example,
                // an empty selection on a Bank report puts all MsfoBankReportFieldsEx fields into
                // the header, labelled by the chosen header type.
                var selectedTuple = fields.GetSelectedTuple(
                        settings.SelectedFields.HasAny() ? settings.SelectedFields : fields.Select(v => v.Code),
                        settings.HeaderType
                );

                return CommandsExt.GetCommonOptions(selectedTuple, emptyU, settings);
        }

}
