/*
 * Shows the tree of trading instrument types as it comes from the provider.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// Типы торговых инструментов
    /// </summary>
    [Description("Типы торговых инструментов")]
    internal class TradingInstrTypesTree : IListUpdateCommand
    {
        private readonly ITradingInstrumentsProvider _provider;

        public TradingInstrTypesTree(ITradingInstrumentsProvider provider) => 
            _provider = provider;

        /// <summary>
        /// Data is wrapped directly into options. No settings, column selection, headers or
        /// ordering are applied.
        /// </summary>
        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync() => 
            new ListObjectUpdateOptions(await _provider.GetTypeTreeAsync());
    }
}
