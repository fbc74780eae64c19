/*
 * Caches a single PfiValidator in a static field, built from the provider's derivative underlying
 * assets; the synchronous method blocks on the async one through Task.Run.
 */
using System.Threading.Tasks;
using RennoTra.Providers;

namespace RennoTra.Caches
{
    public static class PfiValidatorHelper
    {
        private static PfiValidator _pfiValidator;

        public static async Task<PfiValidator> GetPfiValidatorAsync(IMoexProvider moexProvider)
        {
            if (_pfiValidator == null)
            {
                // Only the first call's provider supplies the assets; later calls return the
                // cached instance and ignore their argument.
                _pfiValidator = new PfiValidator(await moexProvider.GetDerivativeUnderlyingAssetsAsync());
            }

            return _pfiValidator;
        }

        public static PfiValidator GetPfiValidator(IMoexProvider moexProvider)
        {
            return Task.Run(async () => await GetPfiValidatorAsync(moexProvider)).Result;
        }
    }
}
