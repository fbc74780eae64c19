/*
 * Classifies a code as a futures contract using the inherited IsFuture check against the
 * underlying assets, returning FutureError otherwise and always echoing the code back.
 */
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;

namespace RennoTra.Caches
{
    public class FutureValidator : BasePfiValidator, ICodeValidator
    {
        public FutureValidator(IEnumerable<DerivativesUderlyingAssetFields> baseAssets) : base (baseAssets)
        {
        }

        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            return (IsFuture(code) ? FindResult.Success : FindResult.FutureError, new[] { code });
        }
    }
}
