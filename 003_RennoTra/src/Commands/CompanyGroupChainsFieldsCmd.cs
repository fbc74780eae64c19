/*
 * Fields-list command for CompanyGroupsChainsEx. It passes the universal fields provider straight
 * to its base.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class CompanyGroupChainsFieldsCmd : BaseFieldsCommand<CompanyGroupsChainsEx>
    {
        public CompanyGroupChainsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
