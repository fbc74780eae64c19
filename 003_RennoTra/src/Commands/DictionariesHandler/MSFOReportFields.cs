/*
 * Lists the fields of MsfoReportFields as a dictionary; BaseModelFieldsCommand and the model
 * fields provider do the work.
 */
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Providers;

namespace RennoTra.Commands.DictionariesHandler
{
    class MSFOReportFields : BaseModelFieldsCommand<MsfoReportFields>
    {
        public MSFOReportFields(IModelFieldsProvider provider) : base(provider)
        {
        }
    }
}
