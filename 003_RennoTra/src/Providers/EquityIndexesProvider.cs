/*
 * Filters index records from the injected cache down to those that pass fixed text checks on type,
 * kind, status, full name and nickname. The single lookup returns the first matching record, and
 * the batch lookup returns one entry per requested id, with null for ids that were not found or
 * fail the checks.
 */
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Requests;
using RennoTra.Models;
using DataHubAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace RennoTra.Providers
{
	public class EquityIndexesProvider:IEquityIndexesProvider
	{
		/// <summary>
		/// Static, so each construction replaces the cache used by every instance of this provider.
		/// </summary>
		static IIndexesCache _cache;
		public EquityIndexesProvider(IIndexesCache indexesCache)
		{
			_cache = indexesCache;
		}

		/// <summary>
		/// Возвращает найденный индекс по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Найденный индекс, в противном случае NULL</returns>
		public ListFields GetIndex(TypedId id)
		{
			return _cache.FindItems(new[] { id }).found.Values.FirstOrDefault(IsEquityIndex);
		}

		/// <summary>
		/// Возвращает словарь вида (тип_кода_инструмента, инструмент_фондового_индекса) по списку идентификаторов
		/// </summary>
		/// <param name="ids">Список идентификаторов</param>
		/// <returns>Словарь вида (тип_кода_инструмента, инструмент_фондового_индекса)</returns>
		public Dictionary<TypedId, ListFields> SelectItemsDictionary(IEnumerable<TypedId> ids)
		{
			var found = _cache.FindItems(ids).found.Untyped();
			// Each requested id is matched by its untyped form, and the result stays keyed by the
			// id as passed; if ids holds two equal TypedIds, ToDictionary throws.
			return ids.Select(id => (id, ItemOrNull(found.GetValueOrDefault(new TypedId(id.Id))))).ToDictionary(kv => kv.Item1, kv => kv.Item2);
		}

		/// <summary>
		/// A null record is never an index; a null fullname or nickname passes its checks, because
		/// ?.Contains then yields null and null != true holds.
		/// </summary>
		static bool IsEquityIndex(IndexesFieldsEx v)
		{
			if (v != null)
				return v.indicatortype == "Фондовый индекс"
				    && v.indicatorkind == "Индекс цен"
				    && v.status == "T"
				    && v.fullname?.Contains("расчетная цена") != true
				    && v.fullname?.Contains("цены на") != true
				    && v.nickname?.Contains("IPE") != true
				    && v.nickname?.Contains("Обл") != true;
			return false;
		}

		static ListFields ItemOrNull(IndexesFieldsEx item)
		{
			if (!IsEquityIndex(item))
				return null;
			return item;
		}
	}
}
