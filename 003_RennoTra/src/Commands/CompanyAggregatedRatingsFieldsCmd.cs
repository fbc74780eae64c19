/*
 * Fields-list command for CompanyAggRatingsFields. The constructor only passes the universal
 * fields provider to BaseFieldsCommand.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class CompanyAggregatedRatingsFieldsCmd : BaseFieldsCommand<CompanyAggRatingsFields>
    {
        public CompanyAggregatedRatingsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
