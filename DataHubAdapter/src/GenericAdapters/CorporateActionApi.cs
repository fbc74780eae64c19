/*
 * Exposes the "CorporateAction" controller as typed calls. Each call hands a cache name, a
 * cancellation token, a request and a Client.Post delegate to the base helper AddToCache or
 * AddAllToCache. GetActionsDefault is a blocking wrapper over ActionsAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.CorporateAction;
using Efir.DataHub.Models.Requests.V2.CorporateAction;

namespace DataHubAdapter.GenericAdapters
{
	public class CorporateActionApi : BaseAdapter, ICorporateActionApi
	{
		internal override string Controller => "CorporateAction";

		public CorporateActionApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) : base(adapter, cache, cancellation)
		{
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<ActionsFields>>> ActionsAsync(ActionsRequest request, CancellationToken? token = null)
		{
			// A token supplied by the caller wins, and DefaultToken is used only when token is
			// null.
			return AddToCache("Actions", token ?? DefaultToken, request, Client.Post<System.Collections.Generic.IEnumerable<ActionsFields>>, nameof(ActionsAsync));
		}

		public IQueryResult<System.Collections.Generic.IEnumerable<ActionsFields>> GetActionsDefault(ActionsRequest request)
		{
			// Runs the async call on the thread pool and blocks on Result, so the await inside
			// does not resume on the caller's synchronization context. Failures surface wrapped in
			// an AggregateException.
			return Task.Run(async () => await ActionsAsync(request)).Result;
		}

		[Cacheable]
		public Task<IQueryResult<ActionFieldsResponse>> FieldsAsync(FieldsRequest request)
		{
			// Unlike ActionsAsync, this method takes no token parameter, so every call runs under
			// DefaultToken.
			return AddToCache("Fields", DefaultToken, request, Client.Post<ActionFieldsResponse>, nameof(FieldsAsync));
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<KindGroupsFields>>> KindGroupsAsync()
		{
			// The type arguments are written out because a null request gives the compiler nothing
			// to infer the request type from. KindsAsync below does the same.
			return AddAllToCache<object, System.Collections.Generic.IEnumerable<KindGroupsFields>>("KindGroups", DefaultToken, null, Client.Post<System.Collections.Generic.IEnumerable<KindGroupsFields>>, nameof(KindGroupsAsync));
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<KindsFields>>> KindsAsync()
		{
			return AddAllToCache<object, System.Collections.Generic.IEnumerable<KindsFields>>("Kinds", DefaultToken, null, Client.Post<System.Collections.Generic.IEnumerable<KindsFields>>, nameof(KindsAsync));
		}
	}
}
