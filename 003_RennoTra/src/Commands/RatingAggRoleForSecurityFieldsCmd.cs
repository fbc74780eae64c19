/*
 * Fields-list command for RatingAggRoleForSecurityFields. It relies wholly on BaseFieldsCommand
 * and the provider passed to it.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class RatingAggRoleForSecurityFieldsCmd : BaseFieldsCommand<RatingAggRoleForSecurityFields>
    {
        public RatingAggRoleForSecurityFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }

}
