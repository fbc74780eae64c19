/*
 * Shows which companies make up each aggregation list on the form's date and passes the
 * composition rows to the base universal-form command for layout. The aggregated-ratings form
 * opens it as its ratings list.
 */
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Common;
using RennoTra.Providers;

namespace RennoTra.Commands.RatingsCreditRisk
{
    class CompanyRatingLists : BaseUniversalFormCommand<RatingListsSettings, RatingListsFieldsCmd>
    {
        readonly IRatingComProvider _ratingComProvider;

        public CompanyRatingLists(IRatingComProvider ratingComProvider,
                                  IUniversalFieldsProvider fieldsProvider) : base (fieldsProvider)
        {
            _ratingComProvider = ratingComProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RatingListsSettings settings)
        {
            // Uses the same object type as the aggregated-ratings command, so both show the same
            // lists.
            var lists = await _ratingComProvider.GetAggregationListsCompositionAsync(
                RennoTra.Models.RatingObjType.REMASTER, settings.Date.Value);
            return GetCommonOptions(lists, settings);
        }
    }
}
