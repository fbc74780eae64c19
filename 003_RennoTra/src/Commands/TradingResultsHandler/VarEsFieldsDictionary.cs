/*
 * A file-based dictionary that only supplies the resource name WbVarEsFields, read by
 * BaseFileDictionary.
 */
using RennoTra.Providers;

namespace RennoTra.Commands.TradingResultsHandler
{
    class VarEsFieldsDictionary : BaseFileDictionary
    {
        public VarEsFieldsDictionary(IResourceFieldsProvider resourceProvider)
            : base(resourceProvider)
        {
        }

        protected override string FileName => "WbVarEsFields";
    }
}
