/*
 * Fields-list command for MultipliersTradeStatisticsFieldsEx. It adds nothing to BaseFieldsCommand
 * beyond passing on the universal fields provider.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей состава мультипликаторов.
    /// </summary>
    internal class MultipliersTradeStatFieldsCmd : BaseFieldsCommand<MultipliersTradeStatisticsFieldsEx>
    {
        public MultipliersTradeStatFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
