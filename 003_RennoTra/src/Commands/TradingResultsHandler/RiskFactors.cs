/*
 * A file-based dictionary whose only setting is the resource name WbRiskFactors, read by
 * BaseFileDictionary.
 */
using RennoTra.Providers;

namespace RennoTra.Commands.TradingResultsHandler
{
    class RiskFactors : BaseFileDictionary
    {
        public RiskFactors(IResourceFieldsProvider resourceProvider)
            : base(resourceProvider)
        {
        }

        protected override string FileName => "WbRiskFactors";
    }
}
