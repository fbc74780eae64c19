using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the bond calculator results (CalculatedBond).
    /// </summary>
    internal class BondCalculatorFieldsDictionary : BaseFieldsCommand<CalculatedBond>
    {
        public BondCalculatorFieldsDictionary(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
