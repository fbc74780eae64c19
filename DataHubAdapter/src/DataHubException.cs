using System;

// ReSharper disable once CheckNamespace
namespace DataHubAdapter
{
	// ReSharper disable once UnusedAutoPropertyAccessor.Global
	public class DataHubException : Exception
	{
		public string ApiUri { get; }

		public DataHubException(string apiUri, string message) :
			base(message)
		{
			ApiUri = apiUri;
		}


		/// <summary>
		/// Every message ends with the uri in parentheses, so derived types need not repeat it.
		/// </summary>
		public override string Message => base.Message + $" ({ApiUri})";
	}
}
