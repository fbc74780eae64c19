/*
 * Holds the data hub host and credentials, plus optional proxy host, type, credentials and a
 * system-proxy flag, with checks for whether each group is filled.
 */
using System;
using RennoTra.Models;
using RennoTra.Models.Connection;

namespace DataHubAdapter
{
	public class ConnectionSettings
	{
		public string Host { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }

		public string ProxyHost { get; set; }
		public TcpGateType ProxyType { get; set; }

		public string ProxyLogin { get; set; }
		public string ProxyPassword { get; set; } 
		public bool? UseSystemProxySettings { get; set; }

		internal bool HasHostSettings() => !string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(Host);
		/// <summary>
		/// A proxy counts as configured only when ProxyHost.Is() holds and a non-default gate type
		/// is set.
		/// </summary>
		public bool HasProxySettings() => ProxyHost.Is() && (ProxyType != default);
		internal bool HasProxyAuthorization() => !string.IsNullOrEmpty(ProxyLogin) && !string.IsNullOrEmpty(ProxyPassword);
	}
}
