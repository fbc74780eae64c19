using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей ролей организаций.
    /// </summary>
    internal class OrgRolesFieldsCmd : BaseFieldsCommand<OrgRolesField>
    {
        /// <summary>
        /// Lists the fields of OrgRolesField.
        /// </summary>
        public OrgRolesFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
