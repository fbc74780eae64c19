/*
 * Declares the InstrByOrgModel row shape and a provider that reads instruments, the type tree and
 * the exchange tree through the info API, mapping each result with the injected mapper.
 * ValidateExchangeBoardsAsync uses the exchange tree and the MOEX board list to turn user-given
 * board names or ids into ids. It throws when any item is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.RowExtensions;
using DataHubAdapter;
using RennoTra.Models;
using Efir.DataHub.Models.Models;


namespace RennoTra.Providers
{
    /// <summary>
    /// Внимание: изменение свойств класса может привести к сбоям в работе приложений, использующих
    /// данный класс
    /// </summary>
    public class InstrByOrgModel : IExcelRow, IFields
    {
        public long FinToolID { get; set; } // tool_id

        public string NickName { get; set; } // nickname

        public string ISINCode { get; set; } // isin_code

        public string ISIN144A { get; set; } // isin_code_144a

        public string RegCode { get; set; } // reg_code

        public string NRDCode { get; set; } // nrd_code

        public string FullName { get; set; } // fullname

        public string FullName_NRD { get; set; } // fullname_nrd

        public string Role { get; set; }
    }

    public class TradingInstrumentsProvider : ITradingInstrumentsProvider
    {
        private readonly DataHubAdapter.IInfoApi _infoApi;
        private readonly IMoexProvider _moexProvider;
        private readonly IEfirMapper _mapper;

        public TradingInstrumentsProvider(DataHubAdapter.IInfoApi infoApi, IMoexProvider moexProvider, IEfirMapper mapper)
        {
            _infoApi = infoApi;
            _moexProvider = moexProvider;
            _mapper = mapper;
        }

        public async Task<IEnumerable<TradingInstrumentsFieldsEx>> GetInstrumentsAsync(string filter = null)
        {
            // Pulls every page for the filter with one InstrumentsAsync call per page, then
            // unwraps the combined result with ValueOrThrow before mapping.
            return (await DataHubAdapter.AllPagesFetcher.FetchAllPages(new DataHubAdapter.TradingInstrumentsRequest
            {
                filter = filter
            }, page => _infoApi.InstrumentsAsync(page))
                .ValueOrThrow())
                .MapTo<TradingInstrumentsFieldsEx>(_mapper);
        }

        public async Task<IEnumerable<TypeTreeFieldsEx>> GetTypeTreeAsync()
        {
            return (await _infoApi.TypeTreeAsync().ValueOrThrow())
                .MapTo<TypeTreeFieldsEx>(_mapper)
                .OrderBy(v => v.sort_order)
                ;
        }

        public async Task<IEnumerable<ExchangeTreeFieldsEx>> GetExchangeTreeAsync()
        {
            return (await _infoApi.ExchangeTreeAsync().ValueOrThrow())
                .MapTo<ExchangeTreeFieldsEx>(_mapper);
        }

        /// <summary>
        /// Проверяет ида бордов и возвращает идентификаторы преобразованные из наименований
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public async Task<IEnumerable<string>> ValidateExchangeBoardsAsync(IEnumerable<string> items, string argumentName)
        {
            // When HasNothing holds, the method returns an empty sequence before any tree or board
            // request.
            if (items.HasNothing()) return Enumerable.Empty<string>();

            // Both the exchange tree and the full board list are fetched again on every call.
            var exchTree = SimpleCacheFactory.CreateExchangeTreeCache(await GetExchangeTreeAsync());
            var boards = (await _moexProvider.GetBoardsAsync()).Select(v => v.BOARDID).ToHashSetInvariant();

            var notFound = new List<string>();
            // All items are looked up in the tree at once, and the first element of the result
            // serves as a map from TypedId to tree item.
            var foundInCache = exchTree.FindItems(items.ToTypedIds()).Item1.Untyped();
            // выходим только при полном совпадении, если не все совпали - то проверим по списку бордов
            // если все равно не нашли - сообщим об ошибке  
            var result = items.Select(item =>
            {
                // Null items pass through as null and are not reported as errors.
                if (item == null) return item;
                // A tree match yields its id as text; otherwise the item is kept unchanged if it
                // is a known board id, e.g. a bare board code stays as given.
                var ex = (ExchangeTreeFieldsEx)foundInCache.GetValueOrDefault(new TypedId(item));
                if (ex != null) return  ex.id.ToString();
                if (boards.Contains(item)) return item;
                notFound.Add(item);
                return null;
            })
            .ToList();
            // Every unknown item is listed in one message that also names argumentName.
            if (notFound.HasAny()) throw new ArgumentException($"Ошибка в аргументе {argumentName}. Указаны некорректные площадки: {notFound.ToCommaDelimitedText()}");
            return result;
        }
    }
}
