/*
 * Loads the covenant info dictionary through BaseFileDictionary and supplies only the resource
 * name that the base class uses.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.DictionariesHandler
{
    class CovenantInfoDictionary : BaseFileDictionary
    {
        protected override string FileName => "WbCovenantInfoDictionary";

        public CovenantInfoDictionary(IResourceFieldsProvider resourceProvider) : base(resourceProvider)
        {
        }
    }
}
