/*
 * Specializes BaseFieldsCommand for AggregationListFieldsReduced; the constructor only forwards
 * the provider to the base.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class RatingListsFieldsCmd : BaseFieldsCommand<AggregationListFieldsReduced>
    {
        public RatingListsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
