/*
 * Declares lookups for trading instruments, the instrument type tree and the exchange tree, plus
 * validation of exchange-board names.
 */
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public interface ITradingInstrumentsProvider
    {
        Task<IEnumerable<TradingInstrumentsFieldsEx>> GetInstrumentsAsync(string filter = null);
        Task<IEnumerable<TypeTreeFieldsEx>> GetTypeTreeAsync();
        Task<IEnumerable<ExchangeTreeFieldsEx>> GetExchangeTreeAsync();
        /// <summary>
        /// argumentName names the caller's argument being checked, and the result is a sequence of
        /// strings.
        /// </summary>
        Task<IEnumerable<string>> ValidateExchangeBoardsAsync(IEnumerable<string> items, string argumentName);
    }
}
