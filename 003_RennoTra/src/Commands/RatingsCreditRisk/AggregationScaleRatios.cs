/*
 * Produces the RU and BIG3 rating-scale ratio table without any user settings. It fetches all
 * scale ratios and lays them out with every field of the aggregation scale mapping, headed by
 * name. The aggregated-ratings command opens it as a lookup.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoTra.Commands.RatingsCreditRisk
{
    [Description("Соотношения рейтинговых шкал RU и BIG3")]
    class AggregationScaleRatios : IListUpdateCommand
    {
        readonly IRatingComProvider _ratingComProvider;
        readonly IUniversalFieldsProvider _universalFieldsProvider;
        public AggregationScaleRatios(IRatingComProvider ratingComProvider,IUniversalFieldsProvider universalFieldsProvider)
        {
            _ratingComProvider = ratingComProvider;
            _universalFieldsProvider = universalFieldsProvider;
        }
        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var scaleRatios = await _ratingComProvider.GetScaleRatiosAsync();
            // Header type is fixed to names because this command takes no settings to choose it.
            return _universalFieldsProvider.GetFields<Efir.DataHub.Models.Models.Rating.AggregationScaleMappingFields>()
                .GetSelectedTuple(HeaderTypes.Name)
                .GetCommonOptions(scaleRatios);
        }
    }
}
