/*
 * Classifies a code as an option using the inherited IsOption check against the underlying assets,
 * returning OptionError otherwise and always echoing the code back.
 */
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;

namespace RennoTra.Caches
{
    public class OptionValidator : BasePfiValidator, ICodeValidator
    {
        public OptionValidator(IEnumerable<DerivativesUderlyingAssetFields> baseAssets) : base(baseAssets)
        {
        }

        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            return (IsOption(code) ? FindResult.Success : FindResult.OptionError, new[] { code });
        }
    }
}
