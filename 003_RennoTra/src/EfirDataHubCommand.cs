/*
 * Binds an API object, one of its methods and a request object into a command that a caller fills
 * parameter by parameter and then runs. SetParameter writes request properties by name through a
 * cached property map. Execute invokes the method, waits for its result, unwraps a query result to
 * its value and shapes the outcome into a TableResult.
 */
namespace RennoTra
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading.Tasks;
    using global::Common;
    using Efir.DataHub.Models.Models;
    using RennoTra.Common;
    using System.Linq;

    public class EfirDataHubCommand : IEfirDataHubCommand
    {
        private readonly object _api;
        private readonly object _request;
        private readonly MethodInfo _method;
        private readonly Dictionary<string, PropertyInfo> _properties;

        internal EfirDataHubCommand(object api, MethodInfo method, object request)
        {
            _api = api;
            _request = request;
            _method = method;
            // With no request there is no property map; SetParameter returns before it would read
            // it.
            if (_request != null)
            {
                _properties = (_request.GetType()).GetPropertiesDict();
            }
        }

        public ITableResult Execute()
        {
            async Task<object> AsyncExec() => await(Task<object>) _method.InvokeAsync(_api, _request);
            // Task.Run with .Result makes Execute synchronous for COM callers, while the awaited
            // work continues on the thread pool rather than the caller's thread.
            object result = Task.Run(AsyncExec).Result;
            // The adapters answer a query result: its value holds the rows.
            if (result is global::DataHubAdapter.IQueryResult queryResult)
                result = queryResult.Value;

            // A sequence of IFields rows becomes the table directly; any other value is wrapped as
            // a one-element sequence and passed through NoNulls.
            return result is IEnumerable<IFields> list
                 ? new TableResult(list, null)
                 : new TableResult(new[] { result }.NoNulls(), null);
        }

        public void SetParameter(string name, object value)
        {
            if (_request == null) return;

            if (!_properties.TryGetValue(name, out var prop))
            {
                throw new ArgumentException($"Метод {_method.Name} не имеет аргумента {name}");
            }

            prop.SetValue(_request, value);
        }
    }
}
