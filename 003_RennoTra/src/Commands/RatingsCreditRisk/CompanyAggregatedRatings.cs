/*
 * Builds the aggregated credit-rating table for a list of companies. SetForm connects the nonmodal
 * form's lookup callbacks to other rating commands and to the aggregation-lists service.
 * GetUpdateOptionsAsync validates the chosen rating codes and requests the aggregated ratings with
 * the form's options. It then sorts the rows and maps them onto the selected columns, with
 * ThenByRatings supplying the secondary sort.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.Providers;
namespace RennoTra.Commands.RatingsCreditRisk
{
    static class CompanyAggregatedRatingsExt
    {
        /// <summary>
        /// With no rating order given, rows fall back to alphabetical rating code; otherwise they
        /// follow their position in the list. IndexOf returns -1 for a code that is missing from
        /// the list, so such rows sort ahead of all listed ones.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<CompanyAggRatings> ThenByRatings(this System.Linq.IOrderedEnumerable<CompanyAggRatings> data, System.Collections.Generic.List<string> ratings)
        {
            if (!ratings.HasAny())
            {
                return data.ThenBy(v => v.RatingCode);
            }
            return data.ThenBy(v => ratings.IndexOf(v.RatingCode));
        }
    }
    class CompanyAggregatedRatings : BaseNonmodalCommand<ICompanyAggregatedRatingsForm,
                                                         CompanyAggregatedRatingsSettings,
                                                         CompanyAggregatedRatingsFieldsCmd>
    {
        readonly IRatingComProvider _ratingComProvider;
        readonly IResourceFieldsProvider _fieldsProvider;
        public CompanyAggregatedRatings(IRatingComProvider ratingComProvider,
                                         IResourceFieldsProvider fieldsProvider)
        {
            _ratingComProvider = ratingComProvider;
            _fieldsProvider = fieldsProvider;
        }
        protected override void SetForm(ICompanyAggregatedRatingsForm form, CompanyAggregatedRatingsSettings settings,
            NetOffice.ExcelApi.Worksheet worksheet)
        {
            // Task.Run moves the async call onto the thread pool, and Result blocks the caller
            // until the lists arrive. The date is read when the getter runs, not when the form is
            // set up.
            form.AggregationListGetter = () =>
                Task.Run(async () => await  _ratingComProvider.GetAggregationListsAsync(
                    RennoTra.Models.RatingObjType.REMASTER, settings.DateValueAddress?.Value)).Result;
            form.AggregationScaleRatios = () => RunCommand<AggregationScaleRatios>();
            form.RatingsDictionary = () => RunCommand<RatingQualifier>();
            form.RatingsList = () => RunCommand<CompanyRatingLists>();
        }
        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CompanyAggregatedRatingsSettings settings)
        {
            // Only the codes the provider returns as valid go into the request, passed as their
            // code names.
            var ratings = await _ratingComProvider.GetValidRatingsAsync(settings.Ratings.Codes?.GetIds(),
                                                                        RennoTra.Models.RatingObjType.REMASTER);
            string[] selectedRatings = ratings.Select(v => v.code_name).ToArray();
            // Date statistics are requested only when the CompanyAggRating column is selected.
            var getDateStatsRatings = settings.SelectedFields.ContainsInvariant("CompanyAggRating");
            // Unset options get defaults: last-value aggregation, actuals priority, and no
            // two-agency requirement.
            var companyAggRatingsData = await _ratingComProvider.GetCompanyAggRatingsByAgencyAsync(settings.Codes,
                 settings.DateValueAddress?.Value, selectedRatings,
                 settings.AggType?.Value ?? RennoTra.Models.Ratings.MinMaxAggregationMethod.LAST,
                 settings.PriorityAgency?.Value,
                 settings.UsingType?.Value ?? RennoTra.Models.UsingTypePriority.ACTUALS, settings.DepthInMonths?.Value,
                 settings.AtLeast2RA?.Value ?? false, settings.ScaleRatioId?.Value, settings.FreezingType?.Value,
                 getDateStatsRatings,
                 settings.AggregationListId?.ToString());

            // Rows follow the order of the requested companies, so codes [B, A] put every B row
            // before every A row. Within a company, the rating order decides.
            var sortOrgs = settings.Codes.Select(v => v.Id).ToList();
            var sortRatings = settings.Ratings.Codes?.GetIds().ToList() ?? new System.Collections.Generic.List<string>();
            var data = companyAggRatingsData.OrderBy(v => sortOrgs.IndexOf(v.RequestedCode))
                                            .ThenByRatings(sortRatings);

            return _fieldsProvider.GetFields<CompanyAggRatingsFields>().ToArray().Select(@field =>
            {
                return @field.With(clone =>
                {
                    // INN and OGRN columns are formatted as text so Excel keeps them as strings
                    // rather than numbers.
                    if (clone.Code.EqualsInvariant(nameof(CompanyAggRatingsFields.inn))
                        || clone.Code.EqualsInvariant(nameof(CompanyAggRatingsFields.ogrn)))
                        clone.NumberFormat = ExcelNumberFormat.Text;
                });
            })
              .GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
              .GetCommonOptions(data, settings);
        }
    }
}
