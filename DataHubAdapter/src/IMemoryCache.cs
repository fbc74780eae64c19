/*
 * Declares a string-keyed cache of IQueryResult items with optional expiration, key lookup and
 * removal, typed enumeration, and calls to suspend and resume cleanup.
 */
using RennoTra.Models;
using System;
using System.Collections.Generic;

namespace DataHubAdapter
{
	public interface IMemoryCache
	{
		object this[string key] { get; }

		int Count { get; }

		void Add(string key, IQueryResult value, DateTime? expiration = null);

		/// <summary>
		/// The generic Add is constrained to BaseAdapter types and takes a method name plus
		/// optional request and id.
		/// </summary>
		void Add<T>(string methodName, IQueryResult item, object request = null, object id = null)
			where T : BaseAdapter;

		void Clear();

		void Dispose();

		bool HasKey(string key);

		IEnumerable<T> Items<T>()
			where T : class;

		bool Remove(string key);

		void ResumeCleanup();

		void SuspendCleanup();

		DateTime GetDefaultExpiration();

		IQueryResult GetItem(string key);
	}
}
