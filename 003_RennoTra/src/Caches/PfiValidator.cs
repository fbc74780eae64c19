using System.Collections.Generic;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Caches
{
    /// <summary>
    /// Классификатор кодов срочного рынка. С базовыми активами, с проверками справочника срочного рынка.
    /// </summary>
    public class PfiValidator : BasePfiValidator, ICodeValidator
    {
        public PfiValidator(IEnumerable<DerivativesUderlyingAssetFields> baseAssets) : base(baseAssets)
        {
        }

        /// <summary>
        /// Проверить код с учётом срочного рынка.
        /// </summary>
        /// <returns>Проверяется на соответствие типу фьючерса или опциона.</returns>
        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            // Success if the code passes either the futures or the options check; the code is
            // returned unchanged either way.
            return (IsFuture(code) || IsOption(code) ? FindResult.Success : FindResult.MoexError, new[] { code });
        }
    }
}
