/*
 * Specializes the generic fields command for AggregationScaleRatioFieldsEx and hands the injected
 * provider straight to the base constructor.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class AggregationScaleListsFieldsCmd : BaseFieldsCommand<AggregationScaleRatioFieldsEx>
    {
        public AggregationScaleListsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
