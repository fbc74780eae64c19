/*
 * Default search settings for bond analogs, all public constants, some typed with request enums
 * from Efir.DataHub. Because they are const, their values are copied into each referencing
 * assembly at build time, so a change reaches callers only once those callers are rebuilt. The
 * Negative and Positive pairs hold signed integer or fractional bounds, and MinValue is a double.
 */
using Efir.DataHub.Models.Requests.V2.Bond;

namespace RennoTra.Models
{
    public static class SearchAnalogsDefaults
    {
        public const int MaxNumAnalogs = 4;

        public const int NegativeLevelListing = -1;
        public const int PositiveLevelListing = 1;

        public const int NegativeLevelRating = -3;
        public const int PositiveLevelRating = 2;

        public const double MinValue = 5000000.0;
        public const int MinMarketVolToVolume = 1;
        public const int MinNumTrades = 100;
        public const int MinNumDealsDays = 5;
        public const int MinNumCrossDays = 10;
        public const int MinNearDays = 20;
        /// <summary>
        /// These enum-typed defaults depend on members of the DataHub request enums, so renaming
        /// those members breaks this class.
        /// </summary>
        public const TypePriceEnum TypePrice = TypePriceEnum.execution;
        public const ReqForUseAvgYieldEnum ReqForUseAVGYield = ReqForUseAvgYieldEnum.OnlyAvgYield;

        public const ProcessingEnum AddProcessing = ProcessingEnum.overdividesAVGYield;

        public const int DeviationFromAVGYiels = 15;

        public const TypeSearchEnum TypeSearchDurationOrTermWA = TypeSearchEnum.ratioDurationOrTermWa;
        public const double NegativeLevelDurationOrTermWA = -2.5;
        public const double PositiveLevelDurationOrTermWA = 1.5;
    }
}
