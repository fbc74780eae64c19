/*
 * Loads the scale-ratio map for the date set on the form and turns it into list-object update
 * options through the base universal-form command, which is built with the fields provider.
 */
using System;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.RatingsCreditRisk
{
    class AggregationScaleLists : BaseUniversalFormCommand<AggregationScaleListsSettings, AggregationScaleListsFieldsCmd>
    {
        readonly IRatingComProvider _ratingComProvider;
        public AggregationScaleLists(IRatingComProvider ratingComProvider,                                     
                                     IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _ratingComProvider = ratingComProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(AggregationScaleListsSettings settings)
        {
            // Date must hold a value here, and the map is fetched for that single date.
            var scaleRatios = await _ratingComProvider.GetScaleRatiosMapAsync(settings.Date.Value);
            return GetCommonOptions(scaleRatios, settings);
        }
    }
}
