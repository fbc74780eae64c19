/*
 * Lists the fields of RatingAggCompanyResult as a dictionary; BaseFieldsCommand and the fields
 * provider supply all behavior.
 */
using RennoTra.Models.Ratings;
using RennoTra.Providers;

namespace RennoTra.Commands.DictionariesHandler
{
    class CompanyRatingsCustomAggFields : BaseFieldsCommand<RatingAggCompanyResult>
    {
        public CompanyRatingsCustomAggFields(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
