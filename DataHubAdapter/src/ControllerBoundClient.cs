/*
 * Wraps another IDataHubAdapter and prefixes each action with a fixed controller name and a slash
 * before delegating, so callers pass only the action. Example: controller "info" with action
 * "list" sends "info/list". GetUrl takes a full URL and passes it through unchanged.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	internal class ControllerBoundClient : IDataHubAdapter
	{
		private readonly IDataHubAdapter _adapter;
		private readonly string _controller;

		public ControllerBoundClient(IDataHubAdapter adapter, string controller)
		{
			_adapter = adapter;
			_controller = controller;
		}

		Task<IQueryResult<T>> IDataHubAdapter.Post<T>(string action, CancellationToken token, object request) =>
				_adapter.Post<T>(_controller + "/" + action, token, request);

		Task<IQueryResult<T>> IDataHubAdapter.Get<T>(string action, CancellationToken token) =>
				_adapter.Get<T>(_controller + "/" + action, token);

		Task<IQueryResult<T>> IDataHubAdapter.GetUrl<T>(string url, CancellationToken token) => _adapter.GetUrl<T>(url, token);

		Task<IQueryResult<T>> IDataHubAdapter.Put<T>(string action, CancellationToken token, object request) =>
			_adapter.Put<T>(_controller + "/" + action, token, request);

		public Task<IQueryResult<T>> Delete<T>(string action, CancellationToken token) where T: class =>
			_adapter.Delete<T>(_controller + "/" + action, token);
	}
}
