/*
 * Builds the update options for the financial-instrument rating lists. It asks the rating provider
 * for the composition of the aggregation lists on the settings date, then passes that result and
 * the settings to the base form command's common option builder.
 */
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;
using DataHubAdapter;

namespace RennoTra.Commands.RatingsCreditRisk
{
	#region InstrumentRatingLists

	/// <summary>Списки рейтингов по финансовым инструментам.</summary>
	[CommandCustom("Списки рейтингов по финансовым инструментам")]
	[CommandAlias("Рейтинги по фининструментам", "РеестрыРейтинговФи")]
	internal class InstrumentRatingLists: BaseUniversalFormCommand<RatingListsSettings, RatingListsFieldsCmd>
	{
		private readonly IRatingComProvider _ratingComProvider;

		public InstrumentRatingLists(IRatingComProvider ratingComProvider,
				IUniversalFieldsProvider fieldsProvider): base(fieldsProvider)
		{
			_ratingComProvider = ratingComProvider;
		}

		public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RatingListsSettings settings)
		{
			// The object type is fixed to financial instruments. The rest of the list's shape
			// comes from the settings and the base class.
			var aggregationsListFields = await _ratingComProvider.GetAggregationListsCompositionAsync(RatingObjType.FinancialInstrument, settings.Date.Value);
			return GetCommonOptions(aggregationsListFields, settings);
		}
	}

	#endregion // InstrumentRatingLists
}
