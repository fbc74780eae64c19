/*
 * Hands out cancellation tokens that cancel themselves after a timeout, keeping every created
 * source so the newest one not yet cancelled can be looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RennoTra.Models;

namespace RennoTra.Providers
{
	public class CancellationSource : ICancellationSource
	{
		private readonly List<CancellationTokenSource> _tokens = new List<CancellationTokenSource>();
		private int? _timeoutSeconds;
		public CancellationTokenSource GetActiveToken()
		{
			return _tokens.LastOrDefault(v => !v.IsCancellationRequested);
		}
		public CancellationToken GetToken()
		{
			return GetCancellation().Token;
		}
		public CancellationTokenSource GetCancellation()
		{
			// SetTimout affects only sources created afterwards; with no value set, each one
			// cancels after 300 seconds.
			var source = new CancellationTokenSource(TimeSpan.FromSeconds(_timeoutSeconds ?? 300));
			_tokens.Add(source);
			return source;
		}
		public void SetTimout(int? seconds)
		{
			_timeoutSeconds = seconds;
		}
	}
}
